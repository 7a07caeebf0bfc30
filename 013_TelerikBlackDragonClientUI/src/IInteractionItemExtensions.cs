/*
 * Maps an interaction item to its view model by runtime type: a Command becomes a CommandModel, a
 * CommandGroup becomes a CommandGroupModel, and anything else becomes null.
 */
using Telerik.BlackDragon.Client.CommandModel;

namespace Telerik.BlackDragon.Client.UI
{
    public static class IInteractionItemExtensions
    {
        public static InteractionItemModelBase ToInteractionItemModelBase(this IInteractionItem interactionItem)
        {
            var command = interactionItem as Command;
            if (command != null)
            {
                return new CommandModel(command);
            }

            var commandGroup = interactionItem as CommandGroup;
            if (commandGroup != null)
            {
                return new CommandGroupModel(commandGroup);
            }

            // A null item also ends here, because `as` on null yields null.
            return null;
        }
    }
}
