/*
 * Walks up the visual tree starting at the element's parent. It returns the first MeasureData that
 * GridViewVirtualizingPanel reports on an ancestor, or null after reaching the root.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls.GridView
{
    internal static class MeasureExtensions
    {
        internal static MeasureData FindMeasureData(this UIElement e)
        {
            DependencyObject current = e;
            MeasureData md = null;

            while (current != null && md == null)
            {
                current = VisualTreeHelper.GetParent(current);
                if (current != null)
                {
                    md = GridViewVirtualizingPanel.GetMeasureData(current);
                }
            }

            return md;
        }
    }
}
