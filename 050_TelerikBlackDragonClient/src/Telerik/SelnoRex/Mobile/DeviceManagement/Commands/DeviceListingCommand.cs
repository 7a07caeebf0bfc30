/*
 * A menu command, flagged as requiring authentication, that opens the device listing. Execute asks
 * the imported tool window service to show DeviceListingToolWindow.
 */
namespace Telerik.SelnoRex.Mobile.DeviceManagement.Commands
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Commands;
    using Telerik.BlackDragon.Client.Mobile.DeviceManagement.Views;
    using Telerik.BlackDragon.Client.Services;

    [MenuCommand(275, RequiresAuthentication = true)]
    public class DeviceListingCommand : MenuCommandBase
    {
        [Import]
        public IToolWindowService ToolWindowService { get; set; }

        public override void Execute()
        {
            this.ToolWindowService.ShowToolWindow<DeviceListingToolWindow>();
        }
    }
}
