/*
 * Describes the iPhone 5 simulator device: its device type, frame and icon images, screen size and
 * status bar images. Both the size and the status bar images depend on the configured framework
 * version. Below 2.2.0 the scaled iPhone 5 size and the scaled horizontal status bar images are
 * used. From 2.2.0 on, the size comes from the device definition data and the full-height
 * horizontal images are used. The vertical images never change with the version.
 */
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Simulator
{
    public class IPhone5SimulatorDeviceDefinition : IOsSimulatorDeviceDefinitionBase
    {
        public static readonly string UniqueIdentifier = "IPhone5Simulator";

        public override DeviceType DeviceType
        {
            get { return DeviceType.iPhone5; }
        }

        public override SimulatorDeviceSize Size
        {
            get
            {
                // The check uses Version ordering. For example, 2.1.0 falls below Cordova22
                // (2.2.0) and gets IPhone5Scaled, whose ScreenHeight is 480 instead of 568 inside
                // the same 400 by 820 frame.
                if (this.Configuration.FrameworkVersion < VersionConstants.Cordova22)
                {
                    return SimulatorDeviceSizes.IPhone5Scaled;
                }

                return this.deviceDefinitionData.DeviceSize;
            }
        }

        public override string FrameImage
        {
            get { return "iphone5-frame.png"; }
        }

        public override string ImageUri
        {
            get { return "iphone.png"; }
        }

        public IPhone5SimulatorDeviceDefinition(SimulatorDeviceDefinitionData deviceDefinitionData, SimulatorConfiguration configuration)
            : base(deviceDefinitionData, configuration)
        {
        }

        protected override StatusBarInfo GetLegacyStatusBar()
        {
            var statusBarHorizontal = "iPhone5TitleBarHorizontal.png";

            // The literal 2.2.0 equals Cordova22, so the status bar images switch at the same
            // version as Size does; both must move together.
            if (this.Configuration.FrameworkVersion < new System.Version(2, 2, 0))
            {
                statusBarHorizontal = "iPhone5ScaledTitleBarHorizontal.png";
            }

            return new StatusBarInfo()
            {
                Height = 20,
                HorizontalImage = statusBarHorizontal,
                VerticalImage = "iPhone5TitleBarVertical.png"
            };
        }

        protected override StatusBarInfo GetTransparentStatusBar()
        {
            var statusBarHorizontal = "iPhone5TitleBarHorizontal_ios7.png";
            var statusBarVertical = "iPhone5TitleBarVertical_ios7.png";

            // As in the legacy bar, only the horizontal image has a scaled variant.
            if (this.Configuration.FrameworkVersion < new System.Version(2, 2, 0))
            {
                statusBarHorizontal = "iPhone5ScaledTitleBarHorizontal_ios7.png";
            }

            return new StatusBarInfo()
            {
                Height = 20,
                HorizontalImage = statusBarHorizontal,
                VerticalImage = statusBarVertical
            };
        }
    }
}
