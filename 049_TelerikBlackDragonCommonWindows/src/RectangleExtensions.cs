namespace Telerik.BlackDragon.Common.Windows
{
    using System.Drawing;

    public static class RectangleExtensions
    {
        /// <summary>
        /// Creates <see cref="RectangleF"/> structure that is the exact copy of the source <see cref="Rectangle"/>.
        /// </summary>
        /// <param name="rect">Source rectangle</param>
        /// <returns><see cref="RectangleF"/> copy of the source one</returns>
        public static RectangleF ToRectangleF(this Rectangle rect)
        {
            // Each int converts to float without loss for rectangle coordinates of any realistic
            // image size.
            return new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
        }
    }
}
