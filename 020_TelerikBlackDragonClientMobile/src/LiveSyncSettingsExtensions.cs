/*
 * Live sync counts as supported only when the protocol version is above zero.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
	public static class LiveSyncSettingsExtensions
	{
		public static bool IsLiveSyncSupported(this ILiveSyncSettings liveSyncSettings)
		{
			return liveSyncSettings.ProtocolVersion > 0;
		}
	}
}
