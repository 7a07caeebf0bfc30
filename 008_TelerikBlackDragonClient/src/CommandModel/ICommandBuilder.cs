/*
 * Collects interaction items into Items, either as ready items or by command and command group
 * identifier, and empties them with Clear.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.CommandModel
{
    public interface ICommandBuilder
    {
        IEnumerable<IInteractionItem> Items { get; }

        void Add(IInteractionItem item);
        void AddCommand(string commandIdentifier);
        void AddCommandGroup(string commandGroupIdentifier);
        void Clear();
    }
}
