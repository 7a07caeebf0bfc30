/*
 * A build-and-deploy view model that adds two things to its base: a lookup from device kind to
 * picture and an imported Solution Explorer selection service. NonShared creation gives each
 * import a new instance.
 */
namespace Telerik.BlackDragon.Client.Mobile.Deploy.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Deployment;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Common.Data.MobileService;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class BuildAndDeployViewModel : BuildAndDeployViewModelBase
    {
        /// <summary>
        /// A static table shared by all instances, with one component resource path inside the
        /// named assembly for each listed device kind.
        /// </summary>
        private static readonly IDictionary<DeviceType, string> deviceTypeImageUris = new Dictionary<DeviceType, string>
        {
            { DeviceType.AndroidPhone, "/Telerik.BlackDragon.SelnoRex;component/Styles/Images/Devices/device-android-phone.png" },
            { DeviceType.AndroidTablet, "/Telerik.BlackDragon.SelnoRex;component/Styles/Images/Devices/device-android-tablet.png" },
            { DeviceType.iPad, "/Telerik.BlackDragon.SelnoRex;component/Styles/Images/Devices/device-ios-tablet.png" },
            { DeviceType.iPhone, "/Telerik.BlackDragon.SelnoRex;component/Styles/Images/Devices/device-ios-phone.png" },
            { DeviceType.WindowsPhone, "/Telerik.BlackDragon.SelnoRex;component/Styles/Images/Devices/device-wp-phone.png" },
        };

        [Import]
        public ISolutionExplorerSelectionService SolutionService { get; set; }

        protected override Uri GetDeviceImageUri(DeviceType deviceType)
        {
            string uri;
            // A device kind with no entry yields null instead of throwing, so callers must handle
            // a missing image. RelativeOrAbsolute accepts these rooted component paths.
            if (deviceTypeImageUris.TryGetValue(deviceType, out uri))
            {
                return new Uri(uri, UriKind.RelativeOrAbsolute);
            }

            return null;
        }
    }
}
