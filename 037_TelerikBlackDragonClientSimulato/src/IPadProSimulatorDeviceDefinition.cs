using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Simulator
{
    /// <summary>
    /// iPad Pro skin: the iPad's status bars and image in a frame of its own.
    /// </summary>
    public class IPadProSimulatorDeviceDefinition : IPadSimulatorDeviceDefinition
    {
        public static new readonly string UniqueIdentifier = "IPadProSimulator";

        public IPadProSimulatorDeviceDefinition(SimulatorDeviceDefinitionData deviceDefinitionData, SimulatorConfiguration configuration)
            : base(deviceDefinitionData, configuration)
        {
        }

        public override DeviceType DeviceType
        {
            get { return DeviceType.iPadPro; }
        }

        public override string FrameImage
        {
            get { return "iPadProFrame.png"; }
        }
    }
}
