/*
 * Live sync settings: a read-only protocol version and a settable configuration string.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    public interface ILiveSyncSettings
    {
        int ProtocolVersion { get; }

        string Configuration { get; set; }
    }
}
