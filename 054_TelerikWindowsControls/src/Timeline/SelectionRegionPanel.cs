namespace Telerik.Windows.Controls.Timeline
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Telerik.Windows.Controls.TimeBar;

    /// <summary>
    /// Represents a panel that arranges its child elements according to their selection regions.
    /// </summary>
    public class SelectionRegionPanel : Telerik.Windows.Controls.TimeBar.TimeBarPanelBase
    {
        /// <summary>
        /// When implemented in a derived class, this method determines the size of the content based on the available size and the size of its child <see cref="FrameworkElement"/> instances.
        /// </summary>
        /// <param name="finalSize">The size reported.</param>
        /// <returns>The arranged size.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Without a slider the panel lays out exactly as its base does.
            if (this.Slider == null)
            {
                return base.ArrangeOverride(finalSize);
            }

            Size charting = base.ArrangeOverride(finalSize);

            // Scroll state follows the arranged size before the regions are placed.
            this.UpdateScroll(charting);

            foreach (FrameworkElement child in this.Children)
            {
                var selectionRegion = child as ISelectionRegion;

                if (selectionRegion != null)
                {
                    // A Rect built from two points spans them in either order, so a region dragged
                    // left or up still gets a positive size. For example, origin (50,20) and
                    // current (10,60) give a rect at (10,20) that is 40 by 40. Children that are
                    // not ISelectionRegion are not arranged here.
                    child.Arrange(new Rect(selectionRegion.OriginPoint, selectionRegion.CurrentPoint));
                }
            }

            return charting;
        }

        /// <summary>
        /// Measures the child elements according to the extent of their selection regions.
        /// </summary>
        /// <param name="availableSize">The available size that was given by the parent.</param>
        /// <returns>The size that the panel needs.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (this.Slider == null)
            {
                return base.MeasureOverride(availableSize);
            }

            Size measured = TimeBarPanelBase.CalculateAvailableSize(availableSize);

            // A zero-width or zero-height area returns Size.Empty, and no child is measured.
            if (measured.Width == 0 || measured.Height == 0)
            {
                return Size.Empty;
            }

            this.UpdateScroll(measured);

            foreach (FrameworkElement child in this.Children)
            {
                var selectionRegion = child as ISelectionRegion;

                if (selectionRegion != null)
                {
                    // Abs keeps the size independent of drag direction, matching the rect used in
                    // arrange.
                    double width = Math.Abs(selectionRegion.OriginPoint.X - selectionRegion.CurrentPoint.X);
                    double height = Math.Abs(selectionRegion.OriginPoint.Y - selectionRegion.CurrentPoint.Y);
                    child.Measure(new Size(width, height));
                }
            }

            return measured;
        }
    }
}
