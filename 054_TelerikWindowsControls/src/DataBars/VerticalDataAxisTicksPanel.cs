/*
 * Places ticks by offset from the top, keeping a bottom tick inside the panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.DataBars
{
    public sealed class VerticalDataAxisTicksPanel : VerticalDataAxisItemsPanelBase
    {
        protected override double CalculateTopPixels(UIElement child, double availableHeight)
        {
            IDataAxisItem dataAxisItem = (IDataAxisItem)child;
            double top = (1 - dataAxisItem.Offset) * availableHeight;
            // A tick that rounds onto the bottom edge moves up one pixel. Example: height 100 and
            // offset 0 give 100, which becomes 99.
            top = Math.Round(top) == Math.Round(availableHeight) ? availableHeight - 1 : top;
            return top;
        }
    }
}
