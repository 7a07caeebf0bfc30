/*
 * Describes a simulated iOS phone through the iOS base class, which also receives the simulator
 * configuration. Two fixed status bars of height 20 back the legacy-style and transparent-style
 * overrides, which return them without checking any other state.
 */
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Simulator
{
    public class IPhone6SimulatorDeviceDefinition : IOsSimulatorDeviceDefinitionBase
    {
        /// <summary>
        /// Factory key; an Identifier that differs only in case, such as "iphone6simulator", misses
        /// it and yields a custom definition.
        /// </summary>
        public static readonly string UniqueIdentifier = "IPhone6Simulator";

        private readonly StatusBarInfo legacyStatusBarInfo = new StatusBarInfo
        {
            Height = 20,
            HorizontalImage = "iPhone6TitlebarHorizontal-w.png",
            VerticalImage = "iPhone6TitlebarVertical-w.png",
        };

        private readonly StatusBarInfo transparentStatusBarInfo = new StatusBarInfo
        {
            Height = 20,
            HorizontalImage = "iPhone6TitlebarHorizontal-b.png",
            VerticalImage = "iPhone6TitlebarVertical-b.png",
        };

        public IPhone6SimulatorDeviceDefinition(SimulatorDeviceDefinitionData deviceDefinitionData, SimulatorConfiguration configuration)
            : base(deviceDefinitionData, configuration)
        {
        }

        public override DeviceType DeviceType
        {
            get { return DeviceType.iPhone6; }
        }

        public override string FrameImage
        {
            get { return "iPhone6-frame.png"; }
        }

        public override string ImageUri
        {
            get
            {
                return "iphone.png";
            }
        }

        /// <summary>
        /// Returns the same field on every call, so this legacy bar never depends on
        /// IsBlackStatusBar as the iPad one does.
        /// </summary>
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
