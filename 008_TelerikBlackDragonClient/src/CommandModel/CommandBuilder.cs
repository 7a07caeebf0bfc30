/*
 * Builds an ordered, observable list of interaction items. Items go into an ordered collection
 * driven by a DefaultOrderer, and callers see them only through a read-only wrapper that reflects
 * later changes. Commands and groups can also be added by identifier through ICommandService, and
 * a null lookup result is skipped.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.CommandModel
{
    public class CommandBuilder : ICommandBuilder
    {
        private readonly ICommandService commandService;
        private readonly OrderedObservableCollection<IInteractionItem> items;
        private readonly ReadOnlyObservableCollection<IInteractionItem> readOnlyItems;

        public IEnumerable<IInteractionItem> Items
        {
            get
            {
                return this.readOnlyItems;
            }
        }

        public CommandBuilder(ICommandService commandService)
            : this(commandService, Enumerable.Empty<IInteractionItem>())
        {
        }

        public CommandBuilder(ICommandService commandService, IEnumerable<IInteractionItem> items)
        {
            this.commandService = commandService;
            var orderer = new DefaultOrderer<IInteractionItem>();
            this.items = new OrderedObservableCollection<IInteractionItem>(orderer);
            // The wrapper shares the underlying collection, so Items exposes each later Add or
            // Clear together with its change notifications.
            this.readOnlyItems = new ReadOnlyObservableCollection<IInteractionItem>(this.items);
            foreach (var item in items)
            {
                this.Add(item);
            }
        }

        public void Add(IInteractionItem item)
        {
            this.items.Add(item);
        }
        public void AddCommand(string identifier)
        {
            var command = this.commandService.GetCommand(identifier);
            // A null result from the service is ignored without error.
            if (command != null)
            {
                this.Add(command);
            }
        }
        public void AddCommandGroup(string identifier)
        {
            var commandGroup = this.commandService.GetCommandGroup(identifier);
            if (commandGroup != null)
            {
                // Adds a copy rather than the service's group. CopyFrom rebuilds nested groups
                // recursively while sharing leaf items, so later changes to this copy's children
                // don't reach the original.
                commandGroup = CustomCommandGroup.CopyFrom(commandGroup);
                this.items.Add(commandGroup);
            }
        }
        public void Clear()
        {
            this.items.Clear();
        }
    }
}
