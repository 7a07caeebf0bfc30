/*
 * Vertically centers each label on its axis offset, with offset 1 at the top.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.DataBars
{
    public sealed class VerticalDataAxisLabelsPanel : VerticalDataAxisItemsPanelBase
    {
        protected override double CalculateTopPixels(UIElement child, double availableHeight)
        {
            IDataAxisItem dataAxisItem = (IDataAxisItem)child;
            // Example: offset 0.25, height 200 and a 20-pixel label give 150 - 10 = 140.
            double top = (1 - dataAxisItem.Offset) * availableHeight;
            top -= child.DesiredSize.Height / 2;
            return top;
        }
    }
}
