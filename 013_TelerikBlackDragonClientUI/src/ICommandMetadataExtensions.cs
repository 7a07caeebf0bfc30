/*
 * Reports whether the command has at least one key binding; a null KeyBindings throws.
 */
using System.Linq;
using Telerik.BlackDragon.Client.CommandModel;

namespace Telerik.BlackDragon.Client.UI
{
    public static class ICommandMetadataExtensions
    {
        public static bool HasKeyBindings(this ICommandMetadata command)
        {
            return command.KeyBindings.Any();
        }
    }
}
