using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.DataBars
{
    /// <summary>
    /// Provides items layout for horizontal axis.
    /// </summary>
    /// <remarks>
    /// Internal for spi reasons.
    /// </remarks>
    public abstract class HorizontalDataAxisItemsPanelBase : Panel
    {
        /// <summary>
        /// When implemented in derived class provides custom left positioning for the specified item.
        /// </summary>
        /// <param name="axisItem">The item which position should be calculated.</param>
        /// <param name="availableWidth">The total width available to this panel.</param>
        /// <returns>Left position in pixels.</returns>
        protected abstract double CalculateLeftPixels(UIElement axisItem, double availableWidth);

        /// <summary>
        /// Initializes a new instance of the <see cref="HorizontalDataAxisItemsPanelBase"/> class.
        /// </summary>
        internal HorizontalDataAxisItemsPanelBase()
        {
        }

        /// <summary>
        /// Measures the children of a <see cref="T:System.Windows.Controls.Panel"/> in anticipation of arranging them during the <see cref="M:System.Windows.Controls.Panel.ArrangeOverride(System.Windows.Size)"/> pass.
        /// </summary>
        /// <param name="availableSize">An upper limit <see cref="T:System.Windows.Size"/> that should not be exceeded.</param>
        /// <returns>
        /// A <see cref="T:System.Windows.Size"/> that represents the size that is required to arrange child content.
        /// </returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Height is the tallest label; width is the sum of label widths and is used only when
            // the available width is unbounded.
            double maxHeight = 0;
            double totalWidth = 0;

            foreach (UIElement item in this.Children)
            {
                // each label should be completely layouted
                item.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                // For labels 30, 40 and 50 wide, the unbounded width would be 120.
                totalWidth += item.DesiredSize.Width;
                maxHeight = maxHeight > item.DesiredSize.Height ? maxHeight : item.DesiredSize.Height;
            }

            // stretch to the whole available width
            totalWidth = !double.IsInfinity(availableSize.Width) ? availableSize.Width : totalWidth;

            return new Size(totalWidth, maxHeight);
        }

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement"/> derived class.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>
        /// The actual size that is used after the element is arranged in layout.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The base arrange pass runs first; items implementing IDataAxisItem are then arranged
            // again at their computed positions.
            var result = base.ArrangeOverride(finalSize);

            // position each axis item
            foreach (UIElement axisItem in this.Children)
            {
                // Children that do not implement IDataAxisItem keep only the base arrangement.
                var customItem = axisItem as IDataAxisItem;
                if (customItem != null)
                {
                    // by default the items are placed sequentually without overlap
                    // so allow panel derived classes to custom position the items as they require
                    double actualLeft = this.CalculateLeftPixels(axisItem, finalSize.Width);

                    // Each item gets its desired size from measuring with no limit, so a label is
                    // never squeezed even when labels overlap.
                    axisItem.Arrange(new Rect(
                        new Point(actualLeft, 0),
                        new Point(actualLeft + axisItem.DesiredSize.Width, axisItem.DesiredSize.Height)));
                }
            }

            return result;
        }
    }
}
