/*
 * A remote URL and name. The single-argument constructor chains to the two-argument one with a
 * null name, and the parameterless one leaves both values null.
 */
namespace Telerik.BlackDragon.Common.Data.VersionControlService
{
    public class GitRemoteData
    {
        public GitRemoteData()
        {
        }

        public GitRemoteData(string remoteUrl)
            : this(remoteUrl, null)
        {
        }

        public GitRemoteData(string remoteUrl, string remoteName)
        {
            this.RemoteUrl = remoteUrl;
            this.RemoteName = remoteName;
        }

        public string RemoteUrl { get; set; }

        public string RemoteName { get; set; }
    }
}
