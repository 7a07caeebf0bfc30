/*
 * Represents one data type of a backend application in the navigator tree. The constructor wraps
 * the type metadata in a descriptor, which becomes the node's data item, and enables
 * load-on-demand. HandleLoadOnDemand fetches the type's fields through IEverliveMetadataService
 * and passes one FieldNode per field to LoadOnDemandComplete. The Navigate* methods call the
 * in-app portal service when the nearest ApplicationNode ancestor reports IsInApp. Otherwise they
 * call a PortalService callback with the account, application and type ids. Errors from loading
 * and navigation are reported through OutputErrorMessage instead of being rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Descriptors;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services;
using Telerik.BlackDragon.Client.Modules.DataNavigator.ItemNodes;
using Telerik.Everlive.Sdk.Core.Model.System.Metadata;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes
{
    public class TypeNode : DataNavigatorNode
    {
        private readonly string accountId;
        /// <summary>
        /// Used as the AppId in route data; the Guid application id comes from typeMetadata
        /// instead.
        /// </summary>
        private readonly string apiKey;
        private readonly ContentType typeMetadata;
        private readonly TypeDescriptor typeDescriptor;

        public override object DataItem
        {
            get 
            {
                return this.typeDescriptor;
            }
        }

        public override string DisplayName
        {
            get
            {
                // An empty or null Title falls back to Name; for example, Title "" with Name
                // "Orders" displays "Orders".
                if (string.IsNullOrEmpty(this.typeMetadata.Title))
                {
                    return this.typeMetadata.Name;
                }

                return this.typeMetadata.Title;
            }
        }

        /// <summary>
        /// Always shows the internal Name, even when DisplayName shows the Title.
        /// </summary>
        public override string ToolTip
        {
            get
            {
                return this.typeMetadata.Name;
            }
        }

        public Guid ApplicationId
        {
            get
            {
                return this.typeMetadata.ApplicationId;
            }
        }

        public Guid TypeId
        {
            get
            {
                return this.typeMetadata.Id;
            }
        }

        protected override string ClosedImageUri
        {
            get
            {
                // The icon follows the content kind; FilesNode and UsersNode override this with
                // fixed icons.
                var kind = this.typeMetadata.Kind;
                return EverliveResources.GetImageUri(kind);
            }
        }

        public TypeNode(IServiceProvider serviceProvider, string accountId, string apiKey, ContentType typeMetadata)
            : base(serviceProvider)
		{
            this.accountId = accountId;
            this.apiKey = apiKey;
			this.typeMetadata = typeMetadata;
            this.typeDescriptor = new TypeDescriptor(typeMetadata);
            // Subclasses that want no field children, such as FilesNode, reset this after this
            // constructor runs.
            this.IsLoadOnDemandEnabled = true;
        }

        public void NavigateToItemsPage()
        {
            // The returned task is not awaited; NavigateToAsync catches its own exceptions, so a
            // failure is only reported.
            this.NavigateToAsync(AppPortalPageType.Items, this.PortalService.NavigateToItemsPageAsync);
        }

        public void NavigateToStructurePage()
        {
            this.NavigateToAsync(AppPortalPageType.Structure, this.PortalService.NavigateToStructurePageAsync);
        }

        public void NavigateToPermissionsPage()
        {
            this.NavigateToAsync(AppPortalPageType.Permissions, this.PortalService.NavigateToPermissionsPageAsync);
        }

        public void NavigateToCloudCodePage()
        {
            this.NavigateToAsync(AppPortalPageType.CloudCode, this.PortalService.NavigateToCloudCodePageAsync);
        }

        /// <summary>
        /// AppId is filled from the API key, not from ApplicationId. AppPortalService passes AppId
        /// as format argument 0 and DataTypeId as argument 1.
        /// </summary>
        protected override AppPortalPageRouteData GetAppPortalPageRouteData()
        {
            return new AppPortalPageRouteData
            {
                AppId = this.apiKey,
                DataTypeId = this.TypeId
            };
        }

        protected override void RegisterContextMenuItems(ICommandBuilder commandBuilder)
        {
            commandBuilder.AddCommand("DataNavigator.Everlive.NavigateToItemsPage");
            commandBuilder.AddCommand("DataNavigator.Everlive.NavigateToStructurePage");
            commandBuilder.AddCommand("DataNavigator.Everlive.NavigateToPermissionsPage");
            commandBuilder.AddCommand("DataNavigator.Everlive.EditCloudCode");
            commandBuilder.AddCommand("DataNavigator.OpenDataItemProperties");
        }

        /// <summary>
        /// This is async void because it overrides a void hook. Every path ends in
        /// LoadOnDemandComplete; the catch path calls it with no children.
        /// </summary>
        protected override async void HandleLoadOnDemand()
        {
            try
            {
                var fieldMetadata = await this.QueryFieldMetadataAsync();
                var fieldNodes = this.CreateFieldNodes(fieldMetadata);
                this.LoadOnDemandComplete(fieldNodes);
            }
            catch (Exception ex)
            {
                // Completion is signalled before the error is written, so the node is finished
                // even if reporting the error throws.
                this.LoadOnDemandComplete();
                this.OutputErrorMessage(ex);
            }
        }

        private Task<IEnumerable<Field>> QueryFieldMetadataAsync()
        {
            var metadataService = this.GetService<IEverliveMetadataService>();
            return metadataService.GetApplicationTypeFields(this.ApplicationId, this.TypeId);
        }

        private IEnumerable<FieldNode> CreateFieldNodes(IEnumerable<Field> fieldMetadata)
        {
            // This is a deferred LINQ query, so FieldNodes are created when the result is
            // enumerated and created again on each enumeration. An empty field list yields no
            // nodes.
            return
                from field in fieldMetadata
                select this.CreateFieldNode(field);
        }

        private FieldNode CreateFieldNode(Field fieldMetadata)
        {
            return new FieldNode(this.ServiceProvider, fieldMetadata);
        }

        private async Task NavigateToAsync(AppPortalPageType pageType, Func<string, Guid, Guid, Task> portalServiceNavigateToAsync)
        {
            try
            {
                // The ancestor may be missing; a null result falls through to the PortalService
                // callback.
                var applicationNode = this.GetParentOfType<ApplicationNode>();
                if (applicationNode != null && applicationNode.IsInApp)
                {
                    this.AppPortalService.NavigateTo(pageType, this.AppPortalPageRouteData);
                }
                else
                {
                    // The callback receives the account id, application id and type id, in that
                    // order.
                    await portalServiceNavigateToAsync.Invoke(this.accountId, this.ApplicationId, this.TypeId);
                }
            }
            catch (Exception ex)
            {
                this.OutputErrorMessage(ex);
            }
        }
	}
}
