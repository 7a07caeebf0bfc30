/*
 * Metadata for a menu command: numeric id, identifier, authentication and active-subscription
 * requirements, usage-tracking flag and category, and visibility behavior.
 */
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Client.CommandModel;

namespace Telerik.BlackDragon.Client.Commands
{
    public interface IMenuCommandMetadata
    {
        int CommandId { get; }

        bool RequiresAuthentication { get; }

        bool RequiresActiveSubscription { get; }

        bool TrackUsage { get; }

        string TrackCategory { get; }

        string Identifier { get; }

        InteractionItemVisibilityBehavior VisibilityBehavior { get; }
    }
}
