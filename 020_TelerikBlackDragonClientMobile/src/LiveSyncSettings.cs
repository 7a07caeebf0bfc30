/*
 * ProtocolVersion starts at 0, which LiveSyncSettingsExtensions treats as unsupported, until it is
 * set.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    public class LiveSyncSettings : ILiveSyncSettings
    {
        public const int DefaultVersion = 1;

        public int ProtocolVersion { get; set; }

        public string Configuration { get; set; }
    }
}
