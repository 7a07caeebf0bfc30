/*
 * Lays out axis items in a vertical strip, right-aligned against the panel's right edge. Measuring
 * gives each child unlimited space. The panel then reports the widest child's width and either the
 * offered height or, when that height is unbounded, the sum of the children's heights. Arranging
 * places each axis-item child at the top position that a derived panel computes from the item's
 * offset.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.DataBars
{
    public abstract class VerticalDataAxisItemsPanelBase : Panel
    {
        internal VerticalDataAxisItemsPanelBase()
        {
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double maxWidth = 0;
            double availableHeight = 0;

            foreach (UIElement child in this.Children)
            {
                // An infinite size lets each child report its natural size, uncut by the panel.
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                availableHeight += child.DesiredSize.Height;
                if (maxWidth < child.DesiredSize.Width)
                {
                    maxWidth = child.DesiredSize.Width;
                }
            }
            // A panel offered unbounded height cannot report infinity, so it falls back to the
            // stacked child heights. Example: three 20-pixel children give 60.
            double height = double.IsInfinity(availableSize.Height) ? availableHeight : availableSize.Height;

            return new Size(maxWidth, height);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size actualSize = base.ArrangeOverride(finalSize);

            foreach (UIElement child in this.Children)
            {
                IDataAxisItem dataAxisItem = child as IDataAxisItem;
                if (dataAxisItem != null)
                {
                    double top = this.CalculateTopPixels(child, finalSize.Height);
                    // The left edge is the panel width minus the child's width, so items hug the
                    // right side. Example: a panel 30 wide and a child 12 wide give x = 18.
                    child.Arrange(new Rect(new Point(finalSize.Width - child.DesiredSize.Width, top), new Point(finalSize.Width, top + child.DesiredSize.Height)));
                }
            }
            return actualSize;
        }

        protected abstract double CalculateTopPixels(UIElement axisItem, double availableHeight);
    }
}
