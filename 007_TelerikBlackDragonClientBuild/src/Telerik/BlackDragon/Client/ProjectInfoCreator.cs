/*
 * Builds an ApplicationProjectInfo for a project. Without an app id, it derives one name from the
 * project name and a hash of the GUID string, and uses that name as both app id and solution name
 * in a fixed solution space. With an app id, it uses that id and an empty solution name.
 */
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client
{
    public static class ProjectInfoCreator
    {
        private const string SolutionSpaceName = "Private_Build_Folder";

        public static ApplicationProjectInfo FromProjectName(string projectName, string projectGuid, string appId = null)
        {
            var safeProjectName = GetSolutionName(projectName, projectGuid);

            // An empty string is treated the same as null here.
            if (string.IsNullOrEmpty(appId))
            {
                return new ApplicationProjectInfo 
                { 
                    AppId = safeProjectName,
                    SolutionName = safeProjectName,
                    ProjectName =  projectName,
                    SolutionSpaceName = SolutionSpaceName
                };
            }
            else
            {
                // This branch leaves SolutionSpaceName unset.
                return new ApplicationProjectInfo 
                { 
                    AppId = appId,
                    ProjectName = projectName,
                    SolutionName = string.Empty
                };
            }
        }

        private static string GetSolutionName(string projectName, string projectGuid)
        {
            // The suffix is the Int32 from string.GetHashCode, so a hash of 123 gives "MyApp_123",
            // and a negative hash keeps its minus sign.
            return string.Format("{0}_{1}", projectName, projectGuid.GetHashCode());
        }
    }
}
