/*
 * Describes a simulated Android tablet in the same shape as the phone definition, differing only
 * in device type and in the frame, icon and status bar image names. The status bar keeps height
 * 20, and the constructor passes its data object to the base class unchanged.
 */
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Simulator
{
    public class AndroidTabletSimulatorDeviceDefinition : SimulatorDeviceDefinitionBase
    {
        /// <summary>
        /// Factory key; an Identifier that differs only in case misses it and yields a custom
        /// definition instead.
        /// </summary>
        public static readonly string UniqueIdentifier = "AndroidTabletSimulator";
        private readonly StatusBarInfo statusBarInfo = new StatusBarInfo
        {
            Height = 20,
            HorizontalImage = "AndroidTabletTitleBarHorizontal.png",
            VerticalImage = "AndroidTabletTitleBarVertical.png"
        };

        public AndroidTabletSimulatorDeviceDefinition(SimulatorDeviceDefinitionData deviceDefinitionData)
            : base(deviceDefinitionData)
        {
        }

        public override DeviceType DeviceType
        {
            get { return DeviceType.AndroidTablet; }
        }

        public override string FrameImage
        {
            get
            {
                return "AndroidTabletFrame.png";
            }
        }

        public override StatusBarInfo StatusBar
        {
            get
            {
                return this.statusBarInfo;
            }
        }

        public override string ImageUri
        {
            get
            {
                return "androidTablet.png";
            }
        }
    }
}
