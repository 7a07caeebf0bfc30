using System.Linq;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.MagicBox.Commands;

namespace Telerik.BlackDragon.Client.MagicBox
{
    /// <summary>
    /// Helper extensions methods for the <see cref="IMagicBoxInteractionItemRegistry"/>.
    /// </summary>
    public static class MagicBoxInteractionItemRegistryExtensions
    {
        /// <summary>
        /// Registers the specified command group (along with all of its commands).
        /// </summary>
        /// <param name="registry">The registry.</param>
        /// <param name="commandGroup">The command group.</param>
        public static void RegisterCommandGroup(this IMagicBoxInteractionItemRegistry registry, CommandGroup commandGroup)
        {
            // OfType keeps only Command members and skips other kinds of group entries.
            var allCommands = from c in commandGroup.OfType<Command>()
                              select new CommandAdapter(c, commandGroup);

            // Each call wraps and registers again, so registering the same group twice yields
            // duplicate items.
            foreach (var command in allCommands)
            {
                registry.RegisterItem(command);
            }
        }
    }
}
