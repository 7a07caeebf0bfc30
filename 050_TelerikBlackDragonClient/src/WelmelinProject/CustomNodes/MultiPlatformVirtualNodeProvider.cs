/*
 * Provides virtual node grouping keyed on device platforms. Its target handler is built from the
 * DevicePlatform type rather than from project metadata, and the Cordova provider inherits it.
 */
namespace Telerik.BlackDragon.Client.WelmelinProject.CustomNodes
{
    using Telerik.BlackDragon.Common.Data.MobileService;
    using Telerik.BlackDragon.Common.Settings;

    internal class MultiPlatformVirtualNodeProvider : VirtualNodeProviderBase
    {
        public override int Priority
        {
            get
            {
                return 20;
            }
        }

        protected override ITargetHandler GetTargetHandler(WelmelinProjectNode project)
        {
            return TargetHandler.CreateFrom<DevicePlatform>();
        }
    }
}
