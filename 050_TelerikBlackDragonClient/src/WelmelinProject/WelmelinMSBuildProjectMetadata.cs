/*
 * Adapts a project node to the Welmelin metadata abstraction. Property reads, writes and removals
 * go straight to the node's project properties. The node's property-change events are relayed as
 * this object's own notifications. Build configurations aren't modelled: the list is empty and the
 * configuration argument is ignored, so every property is project-wide.
 */
namespace Telerik.BlackDragon.Client.WelmelinProject
{
    using System.Collections.Generic;
    using System.Linq;

    using Microsoft.VisualStudioTools.Project;

    using Telerik.BlackDragon.Common.Projects;

    public class WelmelinMSBuildProjectMetadata : WelmelinProjectMetadata
    {
        private readonly ProjectNode project;

        public WelmelinMSBuildProjectMetadata(ProjectNode project)
        {
            this.project = project;

            // Subscribing here means change notifications flow from construction onward.
            this.project.ProjectPropertyChanged += OnPropertyChanged;
        }

        public override ProjectFileType ProjectFileType
        {
            get
            {
                // We don't have a csproj file that can hold the data
                return ProjectFileType.Unknown;
            }
        }

        public override IEnumerable<string> Configurations
        {
            get { return Enumerable.Empty<string>(); }
        }

        public override string GetProperty(string propertyName, string buildConfiguration = null)
        {
            return project.GetProjectProperty(propertyName);
        }

        /// <summary>
        /// The configuration is dropped, e.g. SetProperty("X", "1", "Release") sets X for the whole
        /// project.
        /// </summary>
        public override void SetProperty(
            string propertyName,
            string propertyValue,
            string buildConfiguration = null)
        {
            project.SetProjectProperty(propertyName, propertyValue);
        }

        public override void RemoveProperty(string propertyName)
        {
            project.RemoveProjectProperty(propertyName);
        }

        /// <summary>
        /// Forwards the name and the old and new values unchanged.
        /// </summary>
        private void OnPropertyChanged(object sender, ProjectPropertyChangedArgs eventArgs)
        {
            this.RaisePropertyChanged(eventArgs.PropertyName, eventArgs.OldValue, eventArgs.NewValue);
        }
    }
}
