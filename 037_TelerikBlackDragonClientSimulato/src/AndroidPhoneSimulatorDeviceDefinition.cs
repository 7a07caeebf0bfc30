/*
 * Describes a simulated Android phone with a fixed device type, fixed frame and icon image names,
 * and one status bar field of height 20 that StatusBar returns. All other device data comes from
 * the data object that the constructor hands to the base class.
 */
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Simulator
{
    public class AndroidPhoneSimulatorDeviceDefinition : SimulatorDeviceDefinitionBase
    {
        /// <summary>
        /// Factory key: the data object's Identifier must equal this exactly, in case too, for this
        /// class to be built.
        /// </summary>
        public static readonly string UniqueIdentifier = "AndroidSimulator";
        private readonly StatusBarInfo statusBarInfo = new StatusBarInfo
        {
            Height = 20,
            HorizontalImage = "AndroidTitleBarHorizontal.png",
            VerticalImage = "AndroidTitleBarVertical.png"
        };

        public AndroidPhoneSimulatorDeviceDefinition(SimulatorDeviceDefinitionData deviceDefinitionData) 
            : base(deviceDefinitionData)
        {
        }

        public override DeviceType DeviceType
        {
            get { return DeviceType.AndroidPhone; }
        }

        public override string FrameImage
        {
            get
            {
                return "SamsungGalaxyS2Frame.png";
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
                return "android.png";
            }
        }
    }
}
