/*
 * Hosts vertical axis labels, pairing the label type with its vertical panel.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.DataBars
{
    public sealed class VerticalDataAxisLabelsControl : DataAxisLabelsControlBase<VerticalDataAxisLabel, VerticalDataAxisLabelsPanel>
    {
    }
}
