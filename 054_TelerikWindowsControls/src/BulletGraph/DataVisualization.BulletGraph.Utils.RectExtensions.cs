/*
 * Checks a Rect for NaN or infinite components. IsValid is true only when none of X, Y, Width or
 * Height is either, so Rect.Empty, whose components are infinite, is not valid.
 */
using System.Windows;

namespace Telerik.Windows.Controls.BulletGraph
{
    internal static class RectExtensions
    {
        internal static bool IsNaN(this Rect rect)
        {
            return 
                double.IsNaN(rect.X) ||
                double.IsNaN(rect.Y) ||
                double.IsNaN(rect.Width) ||
                double.IsNaN(rect.Height);
        }

        internal static bool IsInfinity(this Rect rect)
        {
            return
                double.IsInfinity(rect.X) ||
                double.IsInfinity(rect.Y) ||
                double.IsInfinity(rect.Width) ||
                double.IsInfinity(rect.Height);
        }

        internal static bool IsValid(this Rect rect)
        {
            return !rect.IsNaN() && !rect.IsInfinity();
        }
    }
}
