/*
 * Describes a simulated iOS phone through the iOS base class, which also gets the simulator
 * configuration. It holds two fixed status bars of height 20, one returned by the legacy-style
 * override and one by the transparent-style override. Unlike the iPad definition it has no black
 * variant, so IsBlackStatusBar is not read here.
 */
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Simulator
{
    public class IPhone6PlusSimulatorDeviceDefinition : IOsSimulatorDeviceDefinitionBase
    {
        /// <summary>
        /// Factory key, matched exactly and case-sensitively against the data object's Identifier.
        /// </summary>
        public static readonly string UniqueIdentifier = "IPhone6PlusSimulator";

        private readonly StatusBarInfo legacyStatusBarInfo = new StatusBarInfo
        {
            Height = 20,
            HorizontalImage = "iPhone6PlusTitlebarHorizontal-w.png",
            VerticalImage = "iPhone6PlusTitlebarVertical-w.png",
        };

        private readonly StatusBarInfo transparentStatusBarInfo = new StatusBarInfo
        {
            Height = 20,
            HorizontalImage = "iPhone6PlusTitlebarHorizontal-b.png",
            VerticalImage = "iPhone6PlusTitlebarVertical-b.png",
        };

        public IPhone6PlusSimulatorDeviceDefinition(SimulatorDeviceDefinitionData deviceDefinitionData, SimulatorConfiguration configuration)
            : base(deviceDefinitionData, configuration)
        {
        }

        public override DeviceType DeviceType
        {
            get { return DeviceType.iPhone6Plus; }
        }

        public override string FrameImage
        {
            get { return "iPhone6Plus-frame.png"; }
        }

        /// <summary>
        /// Same icon file as IPhone6SimulatorDeviceDefinition; only the device type, frame and
        /// status bar images differ between them.
        /// </summary>
        public override string ImageUri
        {
            get
            {
                return "iphone.png";
            }
        }

        protected override StatusBarInfo GetLegacyStatusBar()
        {
            return this.legacyStatusBarInfo;
        }

        protected override StatusBarInfo GetTransparentStatusBar()
        {
            return this.transparentStatusBarInfo;
        }
    }
}
