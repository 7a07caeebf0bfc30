/*
 * Converts a project node into the project and application descriptors used elsewhere, preferring
 * remote identity over local metadata when the project is synchronized.
 */
namespace Telerik.BlackDragon.Client.WelmelinProject
{
    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Common.Data;

    public static class WelmelinProjectExtensions
    {
        private const string ProjectNamePropertyName = "ProjectName";
        private const string ProjectGuidPropertyName = "ProjectGuid";

        public static ApplicationProjectInfo ToProjectInfo(this WelmelinProjectNode projectNode)
        {
            var projectName = projectNode.Metadata.GetProperty(ProjectNamePropertyName);
            var projectGuid = projectNode.Metadata.GetProperty(ProjectGuidPropertyName);

            string remoteAppId = null;

            // For an unsynchronized project the app id stays null and the name comes from the
            // local ProjectName property. Once synchronized, the remote name replaces it while the
            // local ProjectGuid is kept.
            if (projectNode.IsSynchronized)
            {
                remoteAppId = projectNode.RemoteProjectInfo.AppId;
                projectName = projectNode.RemoteProjectName;
            }
            return ProjectInfoCreator.FromProjectName(projectName, projectGuid, remoteAppId);
        }

        public static ApplicationInfo GetRemoteApplicationInfo(this WelmelinProjectNode projectNode)
        {
            // No synchronization check is made here, and the solution name is always empty.
            return new ApplicationInfo { AppId = projectNode.RemoteProjectInfo.AppId, SolutionName = string.Empty };
        }
    }
}
