/*
 * A type node for users content. It replaces the kind-based icon with a fixed users icon and
 * inherits all other behavior from TypeNode, including field loading and the context menu.
 */
using System;
using Telerik.BlackDragon.Client.Modules.DataNavigator.ItemNodes;
using Telerik.Everlive.Sdk.Core.Model.System.Metadata;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.ItemNodes
{
    public class UsersNode : TypeNode
    {
        protected override string ClosedImageUri
        {
            get
            {
                return "Users.png";
            }
        }

        public UsersNode(IServiceProvider serviceProvider, string accountId, string apiKey, ContentType typeMetadata)
            : base(serviceProvider, accountId, apiKey, typeMetadata)
        {
        }
    }
}
