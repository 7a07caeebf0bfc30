/*
 * Represents an account as a node in the data navigator tree. The constructor stores the account
 * Id and display name and enables load on demand. When the base class's load command runs
 * HandleLoadOnDemand, the metadata service is queried twice for the account's applications. One
 * ApplicationNode per result is added as a child, and results from the second query are marked as
 * in-app. The context menu offers only the home page command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services;
using Telerik.BlackDragon.Client.Modules.DataNavigator.ItemNodes;
using Telerik.Everlive.Sdk.Core.Model.System.Metadata;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes
{
    public class AccountNode : DataNavigatorNode
    {
        private readonly string accountId;
        private readonly string displayName;
        private readonly IEverliveMetadataService everliveMetadataService;

        public override string DisplayName
        {
            get
            {
                return this.displayName;
            }
        }

        public override string ToolTip
        {
            get
            {
                return this.displayName;
            }
        }

        protected override string OpenedImageUri
        {
            get
            {
                return "Everlive.png";
            }
        }

        protected override string ClosedImageUri
        {
            get
            {
                return "Everlive.png";
            }
        }


        public AccountNode(IServiceProvider serviceProvider, string accountId, string displayName) : base(serviceProvider)
        {
            this.accountId = accountId;
            this.displayName = displayName;

            // Resolved once here and reused by every load; the other services come from the base
            // constructor.
            this.everliveMetadataService = this.GetService<IEverliveMetadataService>();
            // LoadOnDemandComplete turns this off after the first load, whether or not it
            // succeeds, so applications are queried once per node.
            this.IsLoadOnDemandEnabled = true;
        }

        public void NavigateToHomePage()
        {
            // AccountNode does not override GetAppPortalPageRouteData, so this is the base
            // default: an AppPortalPageRouteData with no properties set.
            this.AppPortalService.NavigateTo(AppPortalPageType.Home, this.AppPortalPageRouteData);
        }

        /// <summary>
        /// Replaces the base registration, so this node's menu has no properties command.
        /// </summary>
        protected override void RegisterContextMenuItems(ICommandBuilder commandBuilder)
        {
            commandBuilder.AddCommand("DataNavigator.Everlive.NavigateToHomePage");
        }

        protected override async void HandleLoadOnDemand()
        {
            try
            {
                // The two queries run one after the other. If either throws, the catch ends the
                // load with no children, so nodes from the first query are discarded too.
                var everliveApplications = await this.everliveMetadataService.GetEverliveApplications(this.accountId);
                var everliveApplicationNodes = this.CreateApplicationNodes(everliveApplications, false);

                var everliveAppsApplications = await this.everliveMetadataService.GetEverliveAppsApplications(this.accountId);
                var everliveAppsApplicationNodes = this.CreateApplicationNodes(everliveAppsApplications, true);

                // Select is deferred, so the ApplicationNode constructors run while
                // LoadOnDemandComplete enumerates this sequence, still inside the try. Nodes from
                // the first query come first.
                this.LoadOnDemandComplete(everliveApplicationNodes.Concat(everliveAppsApplicationNodes));
            }
            catch (Exception exception)
            {
                this.LoadOnDemandComplete();
                this.OutputErrorMessage(exception);
            }
        }

        /// <summary>
        /// isInApp is passed unchanged to every node and later decides whether that node navigates
        /// through the app portal or the portal service.
        /// </summary>
        private IEnumerable<ApplicationNode> CreateApplicationNodes(IEnumerable<Application> applicationMetadata, bool isInApp)
        {
            return applicationMetadata.Select(metadata => { return new ApplicationNode(this.ServiceProvider, this.accountId, metadata, isInApp); });
        }
    }
}
