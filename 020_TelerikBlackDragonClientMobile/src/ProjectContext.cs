/*
 * Holds per-project state while one IWelmelinProject is worked on. It keeps the target framework
 * version, seeded from the project metadata, and raises TargetFrameworkVersionChanged only on a
 * real change. It also keeps a map of target SDK versions per device platform and a set of event
 * subscriptions that are disposed together with the context. The SDK map starts empty, so
 * TryGetTargetSdkVersion fails for a platform until SetTargetSdkVersion stores a version for it.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Mobile
{
    public class ProjectContext : IProjectContext
    {
        private readonly CompositeDisposable eventSubscriptions;
        private readonly IWelmelinProject project;
        private readonly IDictionary<DevicePlatform, Version> targetSdkVersions;

        private Version targetFrameworkVersion;

        public Version TargetFrameworkVersion
        {
            get
            {
                return targetFrameworkVersion;
            }
            set
            {
                // Version's != compares by value, so assigning an equal version raises nothing.
                if (targetFrameworkVersion != value)
                {
                    targetFrameworkVersion = value;
                    RaiseTargetFrameworkVersionChanged();
                }
            }
        }

        public IWelmelinProject Project
        {
            get
            {
                return project;
            }
        }
        

        public event EventHandler TargetFrameworkVersionChanged;

        public ProjectContext(IWelmelinProject project)
        {
            eventSubscriptions = new CompositeDisposable();

            this.project = project;
            // Set on the field, not the property, so construction raises no change event.
            targetFrameworkVersion = project.Metadata.GetFrameworkVersion();
            targetSdkVersions = new Dictionary<DevicePlatform, Version>();
        }

        public bool TryGetTargetSdkVersion(DevicePlatform targetPlatform, out Version targetVersion)
        {
            var hasTargetVersion = targetSdkVersions.TryGetValue(targetPlatform, out targetVersion);

            return hasTargetVersion;
        }

        public void SetTargetSdkVersion(DevicePlatform targetPlatform, Version targetVersion)
        {
            // Indexer assignment replaces an existing entry for the platform instead of throwing
            // on a duplicate.
            targetSdkVersions[targetPlatform] = targetVersion;
        }

        public void AddEventSubscription(IDisposable eventSubscription)
        {
            eventSubscriptions.Add(eventSubscription);
        }

        public void Dispose()
        {
            // Disposes every subscription added so far; CompositeDisposable disposes any
            // subscription added after this at once.
            eventSubscriptions.Dispose();
        }

        private void RaiseTargetFrameworkVersionChanged()
        {
            EventHelper.RaiseEvent(this, TargetFrameworkVersionChanged);
        }
    }
}
