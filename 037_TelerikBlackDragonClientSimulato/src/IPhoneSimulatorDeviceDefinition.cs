/*
 * Describes the original iPhone simulator device with its type, frame and icon images, and three
 * fixed status bar variants, each 20 high. Unlike the iPhone 5 definition, it keeps the base Size
 * and its images do not depend on the framework version. The legacy variant switches to black
 * images when the base class reports IsBlackStatusBar.
 */
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Simulator
{
    public class IPhoneSimulatorDeviceDefinition : IOsSimulatorDeviceDefinitionBase
    {
        /// <summary>
        /// Identifies this definition among the simulator devices.
        /// </summary>
        public static readonly string UniqueIdentifier = "IPhoneSimulator";

        public override DeviceType DeviceType
        {
            get { return DeviceType.iPhone; }
        }

        public override string FrameImage
        {
            get { return "iphoneFrame.png"; }
        }

        public override string ImageUri
        {
            get { return "iphone.png"; }
        }

        /// <summary>
        /// The instances are created once per definition and returned by reference. A caller that
        /// changes a returned StatusBarInfo therefore changes what later calls return.
        /// </summary>
        private readonly StatusBarInfo blackStatusBarInfo = new StatusBarInfo() { Height = 20, HorizontalImage = "TitleBarHorizontal_black.png", VerticalImage = "TitleBarVertical_black.png" };
        private readonly StatusBarInfo legacyStatusBarInfo = new StatusBarInfo() { Height = 20, HorizontalImage = "TitleBarHorizontal.png", VerticalImage = "TitleBarVertical.png" };
        private readonly StatusBarInfo transparentStatusBarInfo = new StatusBarInfo() { Height = 20, HorizontalImage = "TitleBarHorizontal_ios7.png", VerticalImage = "TitleBarVertical_ios7.png" };

        public IPhoneSimulatorDeviceDefinition(SimulatorDeviceDefinitionData deviceDefinitionData, SimulatorConfiguration configuration)
            : base(deviceDefinitionData, configuration)
        {
        }

        protected override StatusBarInfo GetLegacyStatusBar()
        {
            if (this.IsBlackStatusBar)
            {
                return this.blackStatusBarInfo;
            }

            return this.legacyStatusBarInfo;
        }

        protected override StatusBarInfo GetTransparentStatusBar()
        {
            return this.transparentStatusBarInfo;
        }
    }
}
