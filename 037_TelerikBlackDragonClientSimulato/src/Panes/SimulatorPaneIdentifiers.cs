/*
 * Constant string keys identifying simulator panes; Contacts lacks the Pane suffix that the other
 * four keys share.
 */
namespace Telerik.BlackDragon.Client.Simulator.Panes
{
    public static class SimulatorPaneIdentifiers
    {
        public const string GeoLocation = "GeoLocationPane";
        public const string NetworkConnection = "NetworkConnectionPane";
        public const string Orientation = "OrientationPane";
        public const string FileStorage = "FileStoragePane";
        public const string Contacts = "Contacts";
    }
}
