namespace Telerik.BlackDragon.Client.Simulator.UI
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Shows its items side by side; the item picked is its selected item.
    /// </summary>
    public class SelectionControl : ListBox
    {
        public SelectionControl()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            this.ItemsPanel = new ItemsPanelTemplate(panel);
        }
    }
}
