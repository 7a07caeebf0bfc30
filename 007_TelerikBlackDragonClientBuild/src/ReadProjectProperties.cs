/*
 * Reads the project identity from the JSON project file in the process's current working directory
 * and exposes ProjectName, AppIdentifier and ProjectGuid as task outputs. Unlike the cloud tasks,
 * it runs without a user identity check. Any load or read error is logged with the full exception
 * text, and the task returns false.
 */
using System;
using System.IO;
using Microsoft.Build.Framework;
using Telerik.BlackDragon.Client.Build.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Projects;

namespace Telerik.BlackDragon.Client.Build
{
    using System.ComponentModel.Composition;

    public class ReadProjectProperties : ComposableTask
    {
		public ReadProjectProperties()
		{
		}
		
        [Import]
        public IJsonProjectFileFactory JsonProjectFileFactory { get; set; }
        
        [Required]
        public string ProjectConfiguration { get; set; }

        public string RemoteProjectName { get; set; }

        [Output]
        public string ProjectName { get; set; }

        [Output]
        public string AppIdentifier { get; set; }

        [Output]
        public string ProjectGuid { get; set; }

        protected override bool ExecuteCore()
        {
            try
            {
                // The project is located through Directory.GetCurrentDirectory rather than a task
                // parameter, so the result depends on the directory the build process runs in.
                var project = JsonProjectFileFactory.Load(Directory.GetCurrentDirectory(), null);

                // Override the project name only if a new one was given. Otherwise fallback to the name in the project file
                this.ProjectName = string.IsNullOrEmpty(RemoteProjectName) ? project.GetProperty("ProjectName", null) : this.RemoteProjectName;
                // AppIdentifier is read for the given configuration, while ProjectName and
                // ProjectGuid are read with a null configuration.
                this.AppIdentifier = project.GetProperty("AppIdentifier", ProjectConfiguration);
                this.ProjectGuid = project.GetProperty("ProjectGuid", null);

                return true;
            }
            catch (Exception ex)
            {
                this.Logger.LogException(string.Format("Project properties retrieval failed: {0}.\n{1}", ex.Message, ex));
            }

            return false;
        }
    }
}
