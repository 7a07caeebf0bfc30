namespace Telerik.Windows.Controls.GridView
{
    using System.Windows;

    /// <summary>
    /// Provides extension methods for the GridView.
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// Determines whether the specified rectangle <paramref name="rect1"/> intersects with the <paramref name="elementRect"/>.
        /// </summary>
        /// <param name="rect1">The rectangle1.</param>
        /// <param name="elementRect">The rectangle2.</param>
        /// <returns>True if Rects intersects and False if not.</returns>
        public static bool IntersectsWithExclusive(this Rect rect1, Rect elementRect)
        {
            // Empty rects never intersect, even at a shared position.
            if (rect1.IsEmpty || elementRect.IsEmpty)
            {
                return false;
            }

            // Strict comparisons exclude touching edges: rects at X 0–10 and 10–20 do not
            // intersect.
            return (elementRect.X < (rect1.X + rect1.Width)) &&
                    ((elementRect.X + elementRect.Width) > rect1.X) &&
                    (elementRect.Y < (rect1.Y + rect1.Height)) &&
                    ((elementRect.Y + elementRect.Height) > rect1.Y);
        }
    }
}
