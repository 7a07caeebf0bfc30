using System;
using System.Windows;
using Telerik.Windows.Controls.Sparklines;

namespace Telerik.Windows.Controls.DataBars
{
    /// <summary>
    /// Represents the part of the <see cref="HorizontalDataAxis"/> which is responsible for the ticks arrangement.
    /// </summary>
    public sealed class HorizontalDataAxisTicksPanel : HorizontalDataAxisItemsPanelBase
    {
        /// <summary>
        /// Calculates the left pixels of the axis item.
        /// </summary>
        /// <param name="child">The child item to arrange.</param>
        /// <param name="availableWidth">The available width.</param>
        /// <returns>The left pixels of the axis item.</returns>
        protected override double CalculateLeftPixels(UIElement child, double availableWidth)
        {
            var item = (IDataAxisItem)child;
            // Offset maps from the 0 to 1 range onto the width; 0.25 of 200 gives 50.
            var left = item.Offset * availableWidth;
            // A tick that rounds to the far edge is moved to one pixel inside it; with a width of
            // 200 and an offset of 1, 200 becomes 199, so the tick stays visible inside the panel.
            left = Math.Round(left) == Math.Round(availableWidth) ? availableWidth - 1 : left;
            return left;
        }
    }
}
