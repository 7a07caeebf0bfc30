/*
 * Presents one metadata view over two stores. Each named property goes to the JSON store when it
 * is in the given name set and to the MSBuild store otherwise. The configuration list and file
 * type always come from the JSON store. Change events from both stores are forwarded as this
 * adapter's own, so listeners need only subscribe here.
 */
namespace Telerik.BlackDragon.Client.WelmelinProject
{
    using System;
    using System.Collections.Generic;
    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Common.Projects;

    internal sealed class WelmelinProjectMetadataAdapter : WelmelinProjectMetadata
    {
        private readonly WelmelinProjectMetadata jsonMetadata, msbuildMetadata;
        /// <summary>
        /// Uses the default string comparer, so lookups are case-sensitive: with "ProjectName" in
        /// the set, "projectname" is routed to the MSBuild store. Duplicate names in the input
        /// collapse to one.
        /// </summary>
        private readonly HashSet<string> jsonProperties;

        public WelmelinProjectMetadataAdapter(WelmelinProjectMetadata jsonMetadata, WelmelinProjectMetadata msbuildMetadata, IEnumerable<string> propertyNames)
        {
            this.jsonMetadata = jsonMetadata;
            this.msbuildMetadata = msbuildMetadata;

            this.jsonProperties = new HashSet<string>(propertyNames);

            // Both subscriptions are needed so that a change in either store reaches listeners of
            // the adapter.
            this.jsonMetadata.PropertyChanged += this.OnPropertyChanged;
            this.msbuildMetadata.PropertyChanged += this.OnPropertyChanged;
        }

        public override IEnumerable<string> Configurations
        {
            get { return this.jsonMetadata.Configurations; }
        }

        public override ProjectFileType ProjectFileType
        {
            get { return this.jsonMetadata.ProjectFileType; }
        }

        public override string GetProperty(string propertyName, string buildConfiguration = null)
        {
            var nestedMetadata = this.GetMetadata(propertyName);
            var result = nestedMetadata.GetProperty(propertyName, buildConfiguration);
            return result;
        }

        public override void SetProperty(string propertyName, string propertyValue, string buildConfiguration = null)
        {
            var nestedMetadata = this.GetMetadata(propertyName);
            nestedMetadata.SetProperty(propertyName, propertyValue, buildConfiguration);
        }

        public override void RemoveProperty(string propertyName)
        {
            var nestedMetadata = this.GetMetadata(propertyName);
            nestedMetadata.RemoveProperty(propertyName);
        }

        /// <summary>
        /// Get, set and remove all use this one routing rule, so a property is always read from the
        /// same store it is written to.
        /// </summary>
        private WelmelinProjectMetadata GetMetadata(string propertyName)
        {
            if (this.jsonProperties.Contains(propertyName))
            {
                return this.jsonMetadata;
            }
            else
            {
                return this.msbuildMetadata;
            }
        }

        private void OnPropertyChanged(object sender, MetadataPropertyChangedEventArgs e)
        {
            // Re-raised through the base class, so the sender becomes the adapter and this
            // adapter's suspension flag applies. Suspending the adapter does not suspend the
            // nested stores.
            this.RaisePropertyChanged(e.PropertyName, e.OldValue, e.NewValue, e.BuildConfiguration);
        }
    }
}
