/*
 * Finds the cloud project that matches a local project. The node overload reads the project GUID
 * from the project metadata and passes it to the GUID overload. That overload fetches all projects
 * of the app and returns the first one whose "ProjectGuid" property parses to the same GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.CloudProjects.Services
{
	public static class CloudProjectsServiceExtensions
	{
        public static async Task<ProjectData> GetAppBuilderProjectData(this ICloudProjectsService cloudProjectsService, ApplicationInfo appInfo, WelmelinProjectNode project)
        {
            var projectGuid = project.Metadata.GetProjectGuid();
            var projectData = await cloudProjectsService.GetAppBuilderProjectData(appInfo, projectGuid);
            return projectData;
        }

		public static async Task<ProjectData> GetAppBuilderProjectData(this ICloudProjectsService cloudProjectsService, ApplicationInfo appInfo, Guid visualStudioProjectGuid)
        {
			var projects = await cloudProjectsService.GetAppBuilderProjects(appInfo);
            // If no project matches, the result is null. A project whose property is missing or is
            // not a valid GUID is never matched, because TryParse fails.
            return projects.FirstOrDefault(p => {
                var projectGuid = Guid.Empty;
                return Guid.TryParse(p.Properties.GetValueOrDefault("ProjectGuid", string.Empty), out projectGuid) && projectGuid == visualStudioProjectGuid;
            });
        }
	}
}
