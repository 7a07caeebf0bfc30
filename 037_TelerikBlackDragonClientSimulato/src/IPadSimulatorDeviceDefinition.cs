/*
 * Describes a simulated iOS tablet through the iOS base class, which also receives the shared
 * simulator configuration. It keeps three status bars, all of height 20: two for the legacy-style
 * override, chosen by IsBlackStatusBar, and one returned by the transparent-style override.
 */
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Simulator
{
    public class IPadSimulatorDeviceDefinition : IOsSimulatorDeviceDefinitionBase
    {
        /// <summary>
        /// Factory key for this class, matched exactly against the data object's Identifier.
        /// </summary>
        public static readonly string UniqueIdentifier = "IPadSimulator";

        private readonly StatusBarInfo blackStatusBarInfo = new StatusBarInfo
        {
            Height = 20,
            HorizontalImage = "IPadTitleBarHorizontal_black.png",
            VerticalImage = "IPadTitleBarVertical_black.png"
        };

        private readonly StatusBarInfo legacyStatusBarInfo = new StatusBarInfo
        {
            Height = 20,
            HorizontalImage = "IPadTitleBarHorizontal.png",
            VerticalImage = "IPadTitleBarVertical.png"
        };

        private readonly StatusBarInfo transparentStatusBarInfo = new StatusBarInfo
        {
            Height = 20,
            HorizontalImage = "IPadTitleBarHorizontal_ios7.png",
            VerticalImage = "IPadTitleBarVertical_ios7.png"
        };

        public IPadSimulatorDeviceDefinition(SimulatorDeviceDefinitionData deviceDefinitionData, SimulatorConfiguration configuration)
            : base(deviceDefinitionData, configuration)
        {
        }

        public override DeviceType DeviceType
        {
            get { return DeviceType.iPad; }
        }

        public override string FrameImage
        {
            get
            {
                return "iPadFrame.png";
            }
        }

        public override string ImageUri
        {
            get
            {
                return "ipad.png";
            }
        }
        
        /// <summary>
        /// Each call rechecks IsBlackStatusBar, so a change to it shows on the next call without
        /// rebuilding the definition.
        /// </summary>
        protected override StatusBarInfo GetLegacyStatusBar()
        {
            if (this.IsBlackStatusBar)
            {
                return this.blackStatusBarInfo;
            }

            return this.legacyStatusBarInfo;
        }

        /// <summary>
        /// Returns one field whatever IsBlackStatusBar holds; the black variant exists only on the
        /// legacy path.
        /// </summary>
        protected override StatusBarInfo GetTransparentStatusBar()
        {
            return this.transparentStatusBarInfo;
        }
    }
}
