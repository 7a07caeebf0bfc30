using System.Windows;

namespace Telerik.Windows.Controls.DataBars
{
    /// <summary>
    /// Represents the panel which is responsible for the arrangement of the <see cref="HorizontalDataAxis"/> labels.
    /// </summary>
    public sealed class HorizontalDataAxisLabelsPanel : HorizontalDataAxisItemsPanelBase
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
            // Offset is a fraction of the width; for example 0.5 of 200 gives 100.
            var left = item.Offset * availableWidth;
            // Shifting by half the measured width centres the label on its point, so a label 40
            // wide at 100 starts at 80; at the edges it may stick out of the panel.
            left -= child.DesiredSize.Width / 2d;
            return left;
        }
    }
}
