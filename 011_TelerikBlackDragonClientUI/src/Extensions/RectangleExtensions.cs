/*
 * Converts an integer Rectangle to a RectangleF with the same position and size.
 */
using System.Drawing;

namespace Telerik.BlackDragon.Client.UI.Extensions
{
    public static class RectangleExtensions
    {
        public static RectangleF ToRectangleF(this Rectangle rect)
        {
            return new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
        }
    }
}
