/*
 * Metadata for a command: an interaction item with key bindings and a target name.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.CommandModel
{
    public interface ICommandMetadata : IInteractionItem
    {
        IEnumerable<string> KeyBindings { get; }
        string CommandTargetName { get; }
    }
}
