/*
 * A tool window that hosts the DeviceListing view under the caption "Devices". The Guid attribute
 * gives the window a fixed identity, and DeviceListingCommand opens it.
 */
namespace Telerik.BlackDragon.Client.Mobile.DeviceManagement.Views
{
    using System.Runtime.InteropServices;
    using Telerik.BlackDragon.Client;
    using Telerik.SelnoRex.Mobile.DeviceManagement.Views;

    [Guid("000AE7D8-A1E5-40B9-908E-CCFBC1EF753C")]
    class DeviceListingToolWindow : ToolWindowBase<DeviceListing>
    {
        public DeviceListingToolWindow()
        {
            this.Caption = "Devices";
        }
    }
}
