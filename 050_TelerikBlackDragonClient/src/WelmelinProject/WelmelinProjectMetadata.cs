/*
 * Defines the common property store for a project, with factories for a JSON-file or an
 * MSBuild-backed implementation. Its change event can be muted: subclasses report changes through
 * RaisePropertyChanged, and SuspendNotifications and ResumeNotifications decide whether those
 * reports reach subscribers.
 */
namespace Telerik.BlackDragon.Client.WelmelinProject
{
    using System;
    using System.Collections.Generic;
    using Microsoft.VisualStudioTools.Project;
    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Common.Projects;

    public abstract class WelmelinProjectMetadata : IProjectMetadata
    {
        /// <summary>
        /// This is a plain flag, not a counter, so a single resume undoes any number of nested
        /// suspends.
        /// </summary>
        private bool notificationsSuspended;

        public abstract IEnumerable<string> Configurations { get; }

        public abstract ProjectFileType ProjectFileType { get; }

        public abstract string GetProperty(string propertyName, string buildConfiguration = null);

        public abstract void SetProperty(string propertyName, string propertyValue, string buildConfiguration = null);

        public abstract void RemoveProperty(string propertyName);

        public static WelmelinProjectMetadata FromJsonProject(IJsonProjectFile jsonProjectFile)
        {
            return new WelmelinJsonProjectMetadata(jsonProjectFile);
        }

        public static WelmelinProjectMetadata FromMSBuildProject(ProjectNode projectNode)
        {
            return new WelmelinMSBuildProjectMetadata(projectNode);
        }

        public event EventHandler<MetadataPropertyChangedEventArgs> PropertyChanged;

        public void SuspendNotifications()
        {
            this.notificationsSuspended = true;
        }

        public void ResumeNotifications()
        {
            // Changes raised while suspended are dropped rather than queued, so nothing is
            // replayed on resume.
            this.notificationsSuspended = false;
        }

        protected void RaisePropertyChanged(string propertyName, string oldValue, string newValue, string buildConfiguration = null)
        {
            // Copying the delegate first keeps a concurrent unsubscribe from nulling it between
            // the check and the call.
            var handler = this.PropertyChanged;
            if (!this.notificationsSuspended && handler != null)
            {
                var args = new MetadataPropertyChangedEventArgs(propertyName, oldValue, newValue, buildConfiguration);
                handler(this, args);
            }
        }
    }
}
