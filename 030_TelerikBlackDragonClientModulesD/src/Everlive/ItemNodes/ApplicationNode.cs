/*
 * Represents one application under an account node and builds its subtree of data types. The
 * metadata passed in supplies the Guid Id used for type queries and cloud code logs. An
 * ApplicationDescriptor built from that metadata supplies the ApiKey, which is used as route data
 * and handed to every child type node. Loading children queries the application's types and maps
 * each one to a UsersNode, FilesNode or plain TypeNode. Each page-navigation method goes through
 * NavigateToAsync, which uses the app portal when the node was created as in-app and the portal
 * service otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Descriptors;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services;
using Telerik.BlackDragon.Client.Modules.DataNavigator.ItemNodes;
using Telerik.BlackDragon.Client.Services;
using Telerik.Everlive.Sdk.Core.Model.System.Metadata;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes
{
    public class ApplicationNode : DataNavigatorNode
    {
        private readonly string accountId;
        private readonly Application applicationMetadata;
        /// <summary>
        /// Returned as DataItem and the source of ApiKey.
        /// </summary>
        private readonly ApplicationDescriptor applicationDescriptor;
        /// <summary>
        /// True for applications from AccountNode's second metadata query; read only by
        /// NavigateToAsync.
        /// </summary>
        private readonly bool isInApp;

        public string ApiKey
        {
            get
            {
                return this.applicationDescriptor.ApiKey;
            }
        }

        public bool IsInApp
        {
            get
            {
                return this.isInApp;
            }
        }

        public override object DataItem
        {
            get
            {
                return this.applicationDescriptor;
            }
        }

        /// <summary>
        /// Falls back to Name when Title is null or empty: Title "" with Name "Store" shows
        /// "Store". The tooltip always shows Name.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                if (string.IsNullOrEmpty(this.applicationMetadata.Title))
                {
                    return this.applicationMetadata.Name;
                }

                return this.applicationMetadata.Title;
            }
        }

        public override string ToolTip
        {
            get
            {
                return this.applicationMetadata.Name;
            }
        }

        protected override string OpenedImageUri
        {
            get
            {
                return "Application.png";
            }
        }

        protected override string ClosedImageUri
        {
            get
            {
                return "Application.png";
            }
        }

        private Guid ApplicationId
        {
            get
            {
                return this.applicationMetadata.Id;
            }
        }

        /// <summary>
        /// applicationMetadata must be non-null: the descriptor is built from it here, and
        /// DisplayName, ToolTip and ApplicationId all read it without checks.
        /// </summary>
        public ApplicationNode(System.IServiceProvider serviceProvider, string accountId, Application applicationMetadata, bool isInApp)
            : base(serviceProvider)
        {
            this.accountId = accountId;
            this.applicationMetadata = applicationMetadata;
            this.applicationDescriptor = new ApplicationDescriptor(applicationMetadata);
            this.isInApp = isInApp;

            // Types are fetched only on the first load; LoadOnDemandComplete clears this flag
            // afterwards.
            this.IsLoadOnDemandEnabled = true;
        }

        public void NavigateToMainPage()
        {
            this.NavigateToAsync(AppPortalPageType.Project, this.PortalService.NavigateToProjectPageAsync);
        }

        public void NavigateToUsersPage()
        {
            this.NavigateToAsync(AppPortalPageType.Users, this.PortalService.NavigateToUsersPageAsync);
        }

        public void NavigateToRolesPage()
        {
            this.NavigateToAsync(AppPortalPageType.Roles, this.PortalService.NavigateToRolesPageAsync);
        }

        public void NavigateToFilesPage()
        {
            this.NavigateToAsync(AppPortalPageType.Files, this.PortalService.NavigateToFilesPageAsync);
        }

        public void NavigateToSettingsPage()
        {
            this.NavigateToAsync(AppPortalPageType.Settings, this.PortalService.NavigateToSettingsPageAsync);
        }

        public void NavigateToCloudCodeLogPage()
        {
            this.NavigateToAsync(AppPortalPageType.CloudCodeLog, this.PortalService.NavigateToCloudCodeLogPageAsync);
        }

        /// <summary>
        /// Opens an output from settings built from the application's Name and Title, then loads
        /// the log into it.
        /// </summary>
        public void OutputCloudCodeLog()
        {
            var outputInfo = this.CreateCloudCodeLogSettings();
            var cloudCodeLogService = this.GetService<ICloudCodeLogService>();

            var cloudCodeLogOutput = cloudCodeLogService.OpenOutput(outputInfo);

            // A context bound to this application's Guid is attached only when the returned output
            // has none. An output that already has a context keeps it and is just reloaded.
            if (cloudCodeLogOutput.OutputContext == null)
            {
                var cloudCodeLogContext = this.CreateCloudCodeLogContext();

                cloudCodeLogOutput.OutputContext = cloudCodeLogContext;
            }

            cloudCodeLogOutput.LoadCloudCodeLog();
        }

        private OutputInfo CreateCloudCodeLogSettings()
        {
            var outputInfo = new OutputInfo()
            {                
                Name = this.applicationMetadata.Name,
                Title = this.applicationMetadata.Title,
                CanClose = true
            };

            return outputInfo;
        }

        private ICloudCodeLogContext CreateCloudCodeLogContext()
        {
            var cloudCodeLogContext = new CloudCodeLogContext(this.ServiceProvider, this.ApplicationId);

            return cloudCodeLogContext;
        }

        /// <summary>
        /// Replaces the base's empty route data so that app portal navigation targets this
        /// application by its ApiKey. The base Lazy computes this once and caches it.
        /// </summary>
        protected override AppPortalPageRouteData GetAppPortalPageRouteData()
        {
            var appPortalPageRouteData = new AppPortalPageRouteData()
            {
                AppId = this.ApiKey
            };

            return appPortalPageRouteData;
        }

        /// <summary>
        /// Lists the properties command explicitly because this override replaces the base
        /// registration rather than extending it.
        /// </summary>
        protected override void RegisterContextMenuItems(ICommandBuilder commandBuilder)
        {
            commandBuilder.AddCommand("DataNavigator.Everlive.NavigateToMainPage");
            commandBuilder.AddCommand("DataNavigator.Everlive.NavigateToUsersPage");
            commandBuilder.AddCommand("DataNavigator.Everlive.NavigateToRolesPage");
            commandBuilder.AddCommand("DataNavigator.Everlive.NavigateToFilesPage");
            commandBuilder.AddCommand("DataNavigator.Everlive.NavigateToSettingsPage");
            commandBuilder.AddCommand("DataNavigator.Everlive.OutputCloudCodeLog");
            commandBuilder.AddCommand("DataNavigator.OpenDataItemProperties");
            commandBuilder.AddCommandGroup("DataNavigator.Everlive.DebugCloudCode");
        }

        protected override async void HandleLoadOnDemand()
        {
            try
            {
                // An exception from the query or from building nodes ends the load with no
                // children and logs the exception message. Node building is deferred until
                // LoadOnDemandComplete enumerates, which is still inside the try.
                var typeMetadata = await this.QueryTypeMetadataAsync();
                var typeNodes = this.CreateTypeNodes(typeMetadata);

                this.LoadOnDemandComplete(typeNodes);
            }
            catch (Exception exception)
            {
                this.LoadOnDemandComplete();
                this.OutputErrorMessage(exception);
            }
        }

        private Task<IEnumerable<ContentType>> QueryTypeMetadataAsync()
        {
            var everliveMetadataService = this.GetService<IEverliveMetadataService>();

            // Types are looked up by the Guid Id, while the child nodes receive the ApiKey.
            return everliveMetadataService.GetApplicationTypes(this.ApplicationId);
        }

        private IEnumerable<TypeNode> CreateTypeNodes(IEnumerable<ContentType> typeMetadata)
        {
            return typeMetadata.Select(this.CreateTypeNode);
        }

        /// <summary>
        /// Only Type-kind metadata named exactly "Users" or "Files" gets a specialised node. The
        /// string switch is case-sensitive, so "users", or a "Files" entry of another kind, becomes
        /// a plain TypeNode.
        /// </summary>
        private TypeNode CreateTypeNode(ContentType typeMetadata)
        {
            if (typeMetadata.Kind == ObjectKind.Type)
            {
                switch (typeMetadata.Name)
                {
                    case "Users":
                        return new UsersNode(this.ServiceProvider, this.accountId, this.ApiKey, typeMetadata);

                    case "Files":
                        return new FilesNode(this.ServiceProvider, this.accountId, this.ApiKey, typeMetadata);
                }
            }

            return new TypeNode(this.ServiceProvider, this.accountId, this.ApiKey, typeMetadata);
        }

        /// <summary>
        /// In-app nodes navigate synchronously through the app portal, using the page type and the
        /// ApiKey route data. Other nodes call the given portal-service method with the account Id
        /// and the application's Guid. Only the second path awaits anything.
        /// </summary>
        private async Task NavigateToAsync(AppPortalPageType pageType, Func<string, Guid, Task> portalServiceNavigateToAsync)
        {
            if (this.IsInApp)
            {
                this.AppPortalService.NavigateTo(pageType, this.AppPortalPageRouteData);
                return;
            }

            await portalServiceNavigateToAsync(this.accountId, this.ApplicationId);
        }
    }
}
