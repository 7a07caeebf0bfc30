/*
 * Adds a remote URL and a purge flag to the inherited credential data.
 */
using Telerik.BlackDragon.Common.Data.ClientCallback;

namespace Telerik.BlackDragon.Common.Data.PublishService
{
	public class FtpConnectionData : CredentialData
	{
		public string RemoteUrl { get; set; }
		public bool ShouldPurge { get; set; }
	}
}
