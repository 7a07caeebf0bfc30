/*
 * Named string values for communication: five channel names and six lifetime command names.
 * Changing a value changes the actual string, not just the constant's name, everywhere the
 * constant is matched or sent.
 */
namespace Telerik.BlackDragon.Client.Services
{
    public class CommunicationConstants
    {
        public const string ConsoleChannel = "IceConsole";
        public const string LifetimeChannel = "IceLifetime";
        public const string LogsChannel = "IceLogs";
        public const string SynchronizationChannel = "IceSynchronization";
        public const string SimulatorConfigChannel = "IceSimulatorConfig";

        public const string LifetimeStart = "Start";
        public const string LifetimeRefresh = "Refresh";
        public const string LifetimeUnload = "Unload";

        public const string LifetimeSetBusy = "SetBusy";
        public const string LifetimeSetNotBusy = "SetNotBusy";
        public const string LifetimeBringToFront = "BringToFront";
    }
}
