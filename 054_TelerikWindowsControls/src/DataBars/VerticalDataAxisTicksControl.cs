/*
 * After the tick items change, the host panel's width is bound to this control's tick length when
 * ticks exist.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Controls.DataBars
{
    public sealed class VerticalDataAxisTicksControl : DataAxisTicksControlBase<VerticalDataAxisTick, VerticalDataAxisTicksPanel>
    {
        protected override void OnItemsChanged()
        {
            base.OnItemsChanged();

            // Without ticks the binding is cleared, so an empty panel takes no fixed width.
            if(this.Children.Count == 0)
            {
                this.HostPanel.ClearValue(VerticalDataAxisTicksPanel.WidthProperty);
            }
            else
            {
                this.HostPanel.SetBinding(VerticalDataAxisTicksPanel.WidthProperty, new Binding() { Path = new PropertyPath(TickLengthPropertyName), Source = this });
            }
        }
    }
}
