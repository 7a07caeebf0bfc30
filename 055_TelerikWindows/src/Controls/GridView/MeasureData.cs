/*
 * Holds the available size and viewport of one measure pass, and decides whether two such
 * snapshots are close in both values.
 */
namespace Telerik.Windows.Controls.GridView
{
    using System.Windows;

    internal class MeasureData
    {
        public MeasureData(MeasureData data)
            : this(data.AvailableSize, data.Viewport)
        {
        }

        public MeasureData(Size availableSize, Rect viewport)
        {
            this.AvailableSize = availableSize;
            this.Viewport = viewport;
        }

        public Size AvailableSize { get; set; }

        public bool HasViewport
        {
            get
            {
                // Rect.Empty marks the absence of a viewport; any other rect, even a zero-sized
                // one, counts as a viewport.
                return this.Viewport != Rect.Empty;
            }
        }

        public Rect Viewport { get; set; }

        public bool IsCloseTo(MeasureData other)
        {
            if (other == null)
            {
                return false;
            }

            // The non-short-circuit & runs both comparisons. A null other is never close.
            return DoubleUtil.AreClose(this.AvailableSize, other.AvailableSize) & DoubleUtil.AreClose(this.Viewport, other.Viewport);
        }
    }
}
