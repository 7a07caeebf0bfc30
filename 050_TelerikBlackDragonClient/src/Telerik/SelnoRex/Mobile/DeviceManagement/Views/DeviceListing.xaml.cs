/*
 * Device list view whose view model arrives by composition into the DataContext. A grid copy is
 * intercepted: with a selected item, only that device's Identifier goes to the clipboard.
 */
namespace Telerik.SelnoRex.Mobile.DeviceManagement.Views
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using Telerik.BlackDragon.Client.Mobile.DeviceManagement;
    using Telerik.BlackDragon.Client.Mobile.Android;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.GridView;

    [Export]
    public partial class DeviceListing
    {
        public DeviceListing()
        {
            InitializeComponent();
        }

        [Import]
        public DeviceListingViewModel ViewModel { get { return this.DataContext as DeviceListingViewModel; } set { this.DataContext = value; } }

        private void OnDevicesGridCopying(object sender, GridViewClipboardEventArgs e)
        {
            // With no selection, the grid's own copy goes ahead unchanged.
            if (this.ViewModel.SelectedItem != null)
            {
                string serialNumber = this.ViewModel.SelectedItem.MobileDevice.Identifier;
                Clipboard.SetText(serialNumber);
                // Cancelling keeps the grid from overwriting the clipboard with its own copy of
                // the row.
                e.Cancel = true;
            }
        }
    }
}
