/*
 * Disposes the device service when the application exits. The constructor receives both services
 * through MEF and subscribes to the application's Exited event, so the disposal happens without
 * any other code calling this controller.
 */
namespace Telerik.BlackDragon.Client.Mobile.DeviceManagement.Core.Controllers
{
    using System.ComponentModel.Composition;
    using Client.Services;

    [Export]
    public class DeviceServiceController : IController
    {
        private readonly IApplicationService applicationService;
        private readonly IDeviceService deviceService;

        [ImportingConstructor]
        public DeviceServiceController(IApplicationService applicationService, IDeviceService deviceService)
        {
            this.applicationService = applicationService;
            this.deviceService = deviceService;

            // The subscription is made in the constructor because both services arrive as
            // constructor arguments. The handler is never removed, so it runs on each Exited event
            // raised.
            this.applicationService.Exited += this.OnApplicationExited;
        }

        private void OnApplicationExited(object sender, ApplicationExitedEventArgs e)
        {
            this.deviceService.Dispose();
        }
    }
}
