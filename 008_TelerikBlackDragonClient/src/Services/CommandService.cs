/*
 * Keeps the registry of commands and command groups, fed both by MEF imports and by explicit
 * Register and Unregister calls, and links them into a parent-child hierarchy by identifier. Both
 * sets live in observable collections whose change notifications drive all follow-up work: hooking
 * command execution, linking items into groups and raising the registered and unregistered events.
 * Two import adapters receive those same collections, a factory for each kind of import and the
 * interaction context's IsSupported filter, and are told again whenever the context's condition
 * changes. Each registered command's Executing event is relayed through the service's
 * CommandExecuting event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// The Shared creation policy makes MEF hand out one instance per container, so every importer
    /// sees the same registry.
    /// </summary>
    [Export(typeof(ICommandService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class CommandService : ICommandService, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Changing this collection is what triggers linking and events; a Clear raises Reset,
        /// which OnCommandsChanged ignores, leaving groups linked and no events raised.
        /// </summary>
        private readonly ObservableCollection<Command> commands;
        private readonly ObservableCollection<CommandGroup> commandGroups;

        /// <summary>
        /// Each adapter owns the ImportCollection that MEF fills and is built with the target
        /// collection, a factory that wraps each import, and the IsSupported predicate.
        /// </summary>
        private readonly ImportCollectionAdapter<CommandBase, ICommandMetadata, Command> commandAdapter;
        private readonly ImportCollectionAdapter<CommandGroupDefinition, ICommandGroupMetadata, CommandGroup> commandGroupAdapter;

        private readonly IInteractionContext interactionContext;

        public event EventHandler<EventArgs<Command>> CommandRegistered;
        public event EventHandler<EventArgs<Command>> CommandUnregistered;
        public event EventHandler<EventArgs<CommandGroup>> CommandGroupRegistered;
        public event EventHandler<EventArgs<CommandGroup>> CommandGroupUnregistered;

        /// <summary>
        /// Handlers get the same CancelCommandEventArgs object the command raised, not a copy made
        /// by the service.
        /// </summary>
        public event EventHandler<CancelCommandEventArgs> CommandExecuting;

        /// <summary>
        /// Gets all the commands that are currently registered with the service.
        /// </summary>
        public IEnumerable<Command> Commands
        {
            get { return this.commands; }
        }

        /// <summary>
        /// Gets all the command groups that are currently registered with the service.
        /// </summary>
        public IEnumerable<CommandGroup> CommandGroups
        {
            get { return this.commandGroups; }
        }

        /// <summary>
        /// Gets the collection holding the commands imported by MEF catalogs.
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        public ImportCollection<CommandBase> ImportedCommands
        {
            // With no setter, MEF fills the returned collection in place, so the adapter must
            // already exist; AllowRecomposition lets catalog changes update it later.
            get { return this.commandAdapter.Imports; }
        }

        /// <summary>
        /// Gets the collection holding the command groups imported by MEF catalogs.
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        public ImportCollection<CommandGroupDefinition> ImportedCommandGroups
        {
            get { return this.commandGroupAdapter.Imports; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandService"/> class.
        /// </summary>
        /// <param name="interactionContext">The current interaction context.</param>
        /// <remarks>
        /// The constructor should be marked with <see cref="ImportingConstructorAttribute"/>
        /// to ensure that MEF uses this one over the parameterless constructor.
        /// </remarks>
        [ImportingConstructor]
        public CommandService(IInteractionContext interactionContext)
        {
            this.commands = new ObservableCollection<Command>();
            // Subscribed before the adapters exist, so no addition to the collection can happen
            // without being handled.
            this.commands.CollectionChanged += this.OnCommandsChanged;

            this.commandGroups = new ObservableCollection<CommandGroup>();
            this.commandGroups.CollectionChanged += this.OnCommandGroupsChanged;

            this.interactionContext = interactionContext;
            // A condition change makes both adapters re-apply their IsSupported filter.
            this.interactionContext.ConditionChanged += this.OnConditionChanged;

            this.commandAdapter = new ImportCollectionAdapter<CommandBase, ICommandMetadata, Command>(
                this.commands,
                this.CreateCommand,
                this.interactionContext.IsSupported);

            this.commandGroupAdapter = new ImportCollectionAdapter<CommandGroupDefinition, ICommandGroupMetadata, CommandGroup>(
                this.commandGroups,
                this.CreateCommandGroup,
                this.interactionContext.IsSupported);
        }

        /// <summary>
        /// Executes after all imports have been fulfilled.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // Called by MEF once imports are satisfied. The order of commands and groups does not
            // matter for linking, because registering either one searches the other collection for
            // its relatives.
            this.commandAdapter.OnImportsSatisfied();
            this.commandGroupAdapter.OnImportsSatisfied();
        }

        /// <summary>
        /// Registers the given <paramref name="command"/>.
        /// </summary>
        /// <param name="command">The command to register.</param>
        public void RegisterCommand(Command command)
        {
            string id = command.Identifier;
            // A command whose identifier is already registered is silently ignored; the first
            // instance stays.
            if (!this.ContainsCommand(id))
            {
                this.commands.Add(command);
            }
        }

        /// <summary>
        /// Unregisters the command identified with <paramref name="identifier"/>.
        /// </summary>
        /// <param name="identifier">The identifier of the command to unregister.</param>
        /// <returns>The unregistered command.</returns>
        public Command UnregisterCommand(string identifier)
        {
            // Returns null when nothing matches; removing it triggers unlinking and
            // CommandUnregistered through OnCommandsChanged.
            Command command = this.GetCommand(identifier);
            if (command != null)
            {
                this.commands.Remove(command);
            }

            return command;
        }

        /// <summary>
        /// Registers the supplied <paramref name="group"/> as a command group.
        /// </summary>
        /// <param name="group">A <see cref="CommandGroup"/> instance defining the items in the group.</param>
        public void RegisterCommandGroup(CommandGroup group)
        {
            string id = group.Identifier;
            // Duplicate group identifiers are ignored, just as for commands.
            if (!this.ContainsCommandGroup(id))
            {
                this.commandGroups.Add(group);
            }
        }

        /// <summary>
        /// Unregisters the command group identified with <paramref name="identifier"/>.
        /// </summary>
        /// <param name="identifier">The identifier of the command group to unregister.</param>
        public void UnregisterCommandGroup(string identifier)
        {
            // Unregistering only detaches the group from its parents; its own child items stay
            // inside it.
            CommandGroup group = this.GetCommandGroup(identifier);
            if (group != null)
            {
                this.commandGroups.Remove(group);
            }
        }

        /// <summary>
        /// Reading import.Value here instantiates the exported command, pairing it with its
        /// metadata.
        /// </summary>
        private Command CreateCommand(Lazy<CommandBase, ICommandMetadata> import)
        {
            return new ImportedCommand(import.Value, import.Metadata);
        }

        private CommandGroup CreateCommandGroup(Lazy<CommandGroupDefinition, ICommandGroupMetadata> import)
        {
            // Only the metadata is read, so the CommandGroupDefinition export itself is not
            // instantiated here.
            return new ImportedCommandGroup(import.Metadata);
        }

        private void OnConditionChanged(object sender, EventArgs eventArgs)
        {
            this.commandAdapter.OnConditionChanged();
            this.commandGroupAdapter.OnConditionChanged();
        }

        private void OnCommandsChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            switch (eventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    this.HandleCommandsRegistered(eventArgs.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    this.HandleCommandsUnregistered(eventArgs.OldItems);
                    break;
                // Replace, Move and Reset are ignored, so items swapped in by replacement are
                // neither linked nor announced.
                default:
                    break;
            }
        }

        private void OnCommandGroupsChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            switch (eventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    this.HandleCommandGroupsRegistered(eventArgs.NewItems);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    this.HandleCommandGroupsUnregistered(eventArgs.OldItems);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Forwards each registered command's Executing notification unchanged to CommandExecuting
        /// subscribers.
        /// </summary>
        private void OnCommandExecuting(object sender, CancelCommandEventArgs eventArgs)
        {
            this.RaiseCommandExecuting(eventArgs);
        }

        private void HandleCommandsRegistered(System.Collections.IEnumerable collection)
        {
            // NewItems and OldItems are non-generic lists, hence the Cast to the element type.
            IEnumerable<Command> commands = collection.Cast<Command>();
            foreach (Command command in commands)
            {
                this.HandleCommandRegistered(command);
            }
        }

        private void HandleCommandsUnregistered(System.Collections.IEnumerable collection)
        {
            IEnumerable<Command> commands = collection.Cast<Command>();
            foreach (Command command in commands)
            {
                this.HandleCommandUnregistered(command);
            }
        }

        private void HandleCommandGroupsRegistered(System.Collections.IEnumerable collection)
        {
            IEnumerable<CommandGroup> commandGroups = collection.Cast<CommandGroup>();
            foreach (CommandGroup group in commandGroups)
            {
                this.HandleCommandGroupRegistered(group);
            }
        }

        private void HandleCommandGroupsUnregistered(System.Collections.IEnumerable collection)
        {
            IEnumerable<CommandGroup> commandGroups = collection.Cast<CommandGroup>();
            foreach (CommandGroup group in commandGroups)
            {
                this.HandleCommandGroupUnregistered(group);
            }
        }

        private void HandleCommandRegistered(Command command)
        {
            // Paired with the unsubscribe in HandleCommandUnregistered; without it, removed
            // commands would keep firing CommandExecuting.
            command.Executing += this.OnCommandExecuting;

            // Adds the command to every registered group whose Identifier is listed in its
            // ParentGroups; for example, a command with ParentGroups {"File"} joins group "File"
            // now if it exists, otherwise that group adopts it later through GetChildCommands.
            IEnumerable<CommandGroup> groups = this.GetParentGroups(command);
            foreach (CommandGroup group in groups)
            {
                group.AddItem(command);
            }

            this.RaiseCommandRegistered(command);
        }

        private void HandleCommandUnregistered(Command command)
        {
            // Unlinking mirrors registration, looking up parent groups again by identifier rather
            // than keeping a record of earlier links.
            command.Executing -= this.OnCommandExecuting;

            IEnumerable<CommandGroup> groups = this.GetParentGroups(command);
            foreach (CommandGroup group in groups)
            {
                group.RemoveItem(command);
            }

            this.RaiseCommandUnregistered(command);
        }

        private void HandleCommandGroupRegistered(CommandGroup group)
        {
            // Three passes: attach to existing parents, then adopt existing child groups, then
            // existing child commands, so the hierarchy comes out the same whatever order items
            // arrive in.
            IEnumerable<CommandGroup> parentGroups = this.GetParentGroups(group);
            foreach (CommandGroup parentGroup in parentGroups)
            {
                parentGroup.AddItem(group);
            }

            // Child groups are added before child commands, so within this group nested groups
            // come ahead of commands.
            IEnumerable<IInteractionItem> groupItems = this.GetChildGroups(group);
            foreach (IInteractionItem groupItem in groupItems)
            {
                group.AddItem(groupItem);
            }

            IEnumerable<IInteractionItem> commandItems = this.GetChildCommands(group);
            foreach (IInteractionItem commandItem in commandItems)
            {
                group.AddItem(commandItem);
            }

            this.RaiseCommandGroupRegistered(group);
        }

        private void HandleCommandGroupUnregistered(CommandGroup group)
        {
            IEnumerable<CommandGroup> parentGroups = this.GetParentGroups(group);
            foreach (CommandGroup parentGroup in parentGroups)
            {
                parentGroup.RemoveItem(group);
            }

            this.RaiseCommandGroupUnregistered(group);
        }

        /// <summary>
        /// Returns the registered groups whose Identifier appears in item.ParentGroups; the query
        /// is lazy and runs when the caller enumerates it.
        /// </summary>
        private IEnumerable<CommandGroup> GetParentGroups(IInteractionItem item)
        {
            return this.commandGroups.Where(group => item.ParentGroups.Contains(group.Identifier));
        }

        /// <summary>
        /// Inverse lookup: registered groups that name item's Identifier among their ParentGroups.
        /// </summary>
        private IEnumerable<IInteractionItem> GetChildGroups(IInteractionItem item)
        {
            return this.commandGroups.Where(group => group.ParentGroups.Contains(item.Identifier));
        }

        private IEnumerable<IInteractionItem> GetChildCommands(IInteractionItem item)
        {
            // Registered commands that name item's Identifier among their ParentGroups.
            return this.commands.Where(command => command.ParentGroups.Contains(item.Identifier));
        }

        private void RaiseCommandRegistered(Command command)
        {
            // Copying the delegate to a local means a subscriber detaching between the null check
            // and the call cannot cause a null invocation.
            var handler = this.CommandRegistered;
            if (handler != null)
            {
                handler(this, new EventArgs<Command>(command));
            }
        }

        private void RaiseCommandUnregistered(Command command)
        {
            var handler = this.CommandUnregistered;
            if (handler != null)
            {
                handler(this, new EventArgs<Command>(command));
            }
        }

        private void RaiseCommandGroupRegistered(CommandGroup commandGroup)
        {
            var handler = this.CommandGroupRegistered;
            if (handler != null)
            {
                handler(this, new EventArgs<CommandGroup>(commandGroup));
            }
        }

        private void RaiseCommandGroupUnregistered(CommandGroup commandGroup)
        {
            var handler = this.CommandGroupUnregistered;
            if (handler != null)
            {
                handler(this, new EventArgs<CommandGroup>(commandGroup));
            }
        }

        private void RaiseCommandExecuting(CancelCommandEventArgs eventArgs)
        {
            var handler = this.CommandExecuting;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }
    }
}
