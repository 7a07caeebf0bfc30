/*
 * Shares the spelling of four version names, latest, workspace, remote and base, as string
 * constants.
 */
namespace Telerik.BlackDragon.Common.Data.VersionControlService
{
    public static class VersionControlConstants
    {
        public const string LatestVersionName = "LatestVersion";
        public const string WorkspaceVersionName = "WorkspaceVersion";
        public const string RemoteVersionName = "RemoteVersion";
        public const string BaseVersionName = "BaseVersion";
    }
}
