/*
 * Adds no members of its own: the attribute registers the inherited behaviour as menu command 280,
 * marked as needing authentication and an active subscription, and hidden when disabled.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Commands;

namespace Telerik.BlackDragon.Client.CloudProjects.Commands
{
    [MenuCommand(280, RequiresAuthentication = true, RequiresActiveSubscription = true, VisibilityBehavior = InteractionItemVisibilityBehavior.HideDisabled)]
    public class InitialLinkWithCloudCommand : InitialLinkWithCloudCommandBase
    {
    }
}
