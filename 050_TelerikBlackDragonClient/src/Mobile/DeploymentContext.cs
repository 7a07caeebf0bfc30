/*
 * A deployment and cloud-sync context for one project node. It exposes the node through several
 * interfaces and caches the project info derived from it at construction. Live-sync token requests
 * go to the live sync service, and cloud syncs go to the node. Configuration changes and disposal
 * are signalled only through events, and listeners decide how to react.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    using System;
    using System.Threading.Tasks;
    using EnvDTE;
    using Telerik.BlackDragon.Client.WelmelinProject;
    using Telerik.BlackDragon.Client.Mobile.Deployment;
    using Telerik.BlackDragon.Client.Mobile.Services;
    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Common.Data;
    using Telerik.BlackDragon.Common.Helpers;

    public class DeploymentContext : IDeploymentContext, ICloudSyncContext
    {
        readonly WelmelinProjectNode projectNode;
        private readonly ILiveSyncService liveSyncService;
        private readonly ApplicationProjectInfo projectInfo;
        private string configuration;

        public event EventHandler ConfigurationChanged;

        public event EventHandler Disposing;

        public IWelmelinProject Project
        {
            get
            {
                return this.projectNode;
            }
        }

        public IProjectMetadata ProjectMetadata
        {
            get
            {
                return this.projectNode.Metadata;
            }
        }

        public ApplicationProjectInfo ProjectInfo
        {
            get
            {
                return this.projectInfo;
            }
        }

        public IIdentityProvider<string> ProjectIdentity
        {
            get
            {
                return this.projectNode;
            }
        }

        public string BuildConfiguration { get; set; }


        public string Configuration
        {
            get
            {
                return this.configuration;
            }

            set
            {
                // Setting an equal string raises nothing. The comparison is ordinal and
                // case-sensitive, so changing "Debug" to "debug" does raise ConfigurationChanged.
                if (this.configuration != value)
                {
                    this.configuration = value;
                    RaiseConfigurationChanged();
                }
            }
        }

        public DeploymentContext(
            WelmelinProjectNode projectNode,
            ILiveSyncService liveSyncService)
        {
            this.projectNode = projectNode;
            this.liveSyncService = liveSyncService;
            // Computed once here. Every later token request reuses this stored value.
            this.projectInfo = this.projectNode.ToProjectInfo();
        }

        public Task<string> GetLiveSyncToken()
        {
            return this.liveSyncService.GetLiveSyncToken(this.projectInfo);
        }

        public Task SyncProjectAsync(string configuration)
        {
            // Uses the configuration passed in, not the Configuration property.
            return this.projectNode.SyncWithCloud(configuration);
        }

        public void Dispose()
        {
            // Dispose releases nothing itself. It only notifies Disposing subscribers.
            EventHelper.RaiseEvent(this, Disposing);
        }

        void RaiseConfigurationChanged()
        {
            EventHelper.RaiseEvent(this, ConfigurationChanged);
        }
    }
}
