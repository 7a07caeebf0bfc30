namespace Telerik.Windows.Controls
{
    using System.Windows;

    /// <summary>
    /// This class holds the horizontal scroll offset that must be applied to the panel, when it arranges its children.
    /// This makes it so that the panel does not arrange its children in its own arrange pass and does not need to be arranged by its parent.
    /// </summary>
    internal class HorizontalScroller
    {
        private readonly UIElement owner;
        private double horizontalScrollOffset;

        public HorizontalScroller(UIElement ownerElement)
        {
            this.owner = ownerElement;
        }

        public double HorizontalScrollOffset
        {
            get { return this.horizontalScrollOffset; }
        }

        public void SetHorizontalScrollOffset(double newHorizontalOffset)
        {
            // Equal values are ignored, so arrange is not invalidated for no change; the
            // comparison is exact double equality.
            if (this.horizontalScrollOffset != newHorizontalOffset)
            {
                this.horizontalScrollOffset = newHorizontalOffset;

                // we need to invalidate the arrange of the owner element, so that the children of the VirtualizingPanel are properly arranged
                this.owner.InvalidateArrange();
            }
        }
    }
}
