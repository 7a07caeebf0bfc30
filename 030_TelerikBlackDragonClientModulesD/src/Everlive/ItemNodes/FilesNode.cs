/*
 * A type node for files content that shows a fixed files icon instead of the kind-based one. It
 * turns off load-on-demand, so no field children are queried. Its context menu offers items,
 * permissions and properties commands but no structure or cloud code entries.
 */
using System;
using Telerik.BlackDragon.Client.Modules.DataNavigator.ItemNodes;
using Telerik.Everlive.Sdk.Core.Model.System.Metadata;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes
{
    public class FilesNode : TypeNode
    {
        protected override string ClosedImageUri
        {
            get
            {
                return "Files.png";
            }
        }

        public FilesNode(IServiceProvider serviceProvider, string accountId, string apiKey, ContentType typeMetadata)
            : base(serviceProvider, accountId, apiKey, typeMetadata)
        {
            // The base constructor sets this to true, so the assignment must run after it to take
            // effect.
            this.IsLoadOnDemandEnabled = false;
        }

        protected override void RegisterContextMenuItems(Client.CommandModel.ICommandBuilder commandBuilder)
        {
            commandBuilder.AddCommand("DataNavigator.Everlive.NavigateToItemsPage");
            commandBuilder.AddCommand("DataNavigator.Everlive.NavigateToPermissionsPage");
            commandBuilder.AddCommand("DataNavigator.OpenDataItemProperties");
        }
    }
}
