/*
 * Describes a simulated Windows Phone device with a fixed device type, frame, icon and a status
 * bar of height 20. Only the data object goes to the base class, with no simulator configuration.
 */
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Simulator
{
    public class WindowsPhoneSimulatorDeviceDefinition : SimulatorDeviceDefinitionBase
    {
        /// <summary>
        /// Exact, case-sensitive factory key; other spellings fall through to a custom definition.
        /// </summary>
        public static readonly string UniqueIdentifier = "WindowsPhoneSimulator";

        private readonly StatusBarInfo statusBarInfo = new StatusBarInfo
        {
            Height = 20,
            HorizontalImage = "WP8StatusBarHorizontal.png",
            VerticalImage = "WP8StatusBarVertical.png"
        };
        
        public WindowsPhoneSimulatorDeviceDefinition(SimulatorDeviceDefinitionData deviceDefinitionData) : base(deviceDefinitionData)
        {
        }

        public override DeviceType DeviceType
        {
            get { return DeviceType.WindowsPhone; }
        }

        public override string FrameImage
        {
            get
            {
                return "NokiaLumia920Frame.png";
            }
        }

        /// <summary>
        /// Returns the field built with the instance, so every read gives the same bar settings.
        /// </summary>
        public override StatusBarInfo StatusBar { get { return this.statusBarInfo; } }

        public override string ImageUri
        {
            get
            {
                return "WP8.png"; 
            }
        }
    }
}
