/*
 * Wraps a CommandGroup as a view model whose children come from an item adapter built by the
 * subclass. The group updates its own state first, then re-raises the adapter's collection,
 * can-execute and executed events. The default command follows DefaultCommandBehavior: the first
 * child command under First, the last executed under Sticky. Under any behavior other than First,
 * the default is cleared once it leaves the children. IsVisible and HasDefaultCommand are
 * re-announced when their inputs change. Disposing detaches from the adapter and disposes it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Common.Collections;

namespace Telerik.BlackDragon.Client.UI
{
    public abstract class CommandGroupModelBase : InteractionItemModelBase, IObservableEnumerable<InteractionItemModelBase>, ICommandModel
    {
        private readonly CommandGroup commandGroup;
        private readonly InteractionItemAdapterBase itemAdapter;
        private CommandModel defaultCommand;

        public IObservableEnumerable<InteractionItemModelBase> Children
        {
            get { return itemAdapter; }
        }

        public override bool IsVisible
        {
            get
            {
                // With HideDisabled visibility the group is visible only while at least one child
                // command can execute. An empty group is therefore hidden.
                if (commandGroup.VisibilityBehavior == InteractionItemVisibilityBehavior.HideDisabled)
                {
                    return Children.OfType<CommandModel>().Any(commandModel => commandModel.CanExecute);
                }

                // Any behavior other than Visible or HideDisabled leaves the group hidden.
                return commandGroup.VisibilityBehavior == InteractionItemVisibilityBehavior.Visible;
            }
        }

        public CommandModel DefaultCommand
        {
            get { return defaultCommand; }
            private set
            {
                // Uses a reference comparison, so assigning the same instance raises nothing. Both
                // notifications fire because HasDefaultCommand derives from this value.
                if (!ReferenceEquals(defaultCommand, value))
                {
                    defaultCommand = value;
                    RaisePropertyChanged("DefaultCommand");
                    RaisePropertyChanged(() => HasDefaultCommand);
                }
            }
        }

        public bool HasDefaultCommand
        {
            get
            {
                if (defaultCommand == null)
                {
                    return false;
                }

                // Under Sticky behavior a default command exists only while it can execute. Under
                // the other modes, any non-null default counts.
                return commandGroup.DefaultBehavior != DefaultCommandBehavior.Sticky ||
                    defaultCommand.CanExecute;
            }
        }
        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event EventHandler<EventArgs<CommandModel>> CanExecuteChanged;
        public event EventHandler<EventArgs<CommandModel>> CommandExecuted;

        protected CommandGroupModelBase(CommandGroup commandGroup)
            : base(commandGroup)
        {
            this.commandGroup = commandGroup;

            // CreateItemAdapter calls the abstract overload from this constructor, before any
            // subclass constructor body runs. Overrides may therefore use only the items passed
            // in.
            itemAdapter = CreateItemAdapter();
        }

        public IEnumerator<InteractionItemModelBase> GetEnumerator()
        {
            return Children.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing the handlers first stops the adapter from calling back into this
                // disposed model.
                itemAdapter.CollectionChanged -= OnCollectionChanged;
                itemAdapter.CanExecuteChanged -= OnCanExecuteChanged;
                itemAdapter.CommandExecuted -= OnCommandExecuted;

                itemAdapter.Dispose();
            }

            base.Dispose(disposing);
        }

        private InteractionItemAdapterBase CreateItemAdapter()
        {
            // The group itself is passed as the item sequence the adapter wraps.
            var adapter = CreateItemAdapter(commandGroup);

            adapter.CollectionChanged += OnCollectionChanged;
            adapter.CanExecuteChanged += OnCanExecuteChanged;
            adapter.CommandExecuted += OnCommandExecuted;

            // Under First, the default is set as soon as the children exist. Other behaviors start
            // with none.
            if (commandGroup.DefaultBehavior == DefaultCommandBehavior.First)
            {
                DefaultCommand = adapter.OfType<CommandModel>().FirstOrDefault();
            }

            return adapter;
        }

        protected abstract InteractionItemAdapterBase CreateItemAdapter(IEnumerable<IInteractionItem> interactionItems);

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            if (commandGroup.DefaultBehavior == DefaultCommandBehavior.First)
            {
                DefaultCommand = Children.OfType<CommandModel>().FirstOrDefault();
            }
            else if (!Children.Contains(DefaultCommand))
            {
                // Under Sticky and the other non-First behaviors, a default that has left the
                // children is dropped. With no default, this assigns null again, which the setter
                // ignores.
                DefaultCommand = null;
            }

            // Adding or removing children can change whether any command can execute, so
            // visibility is re-announced before the change is forwarded.
            RaisePropertyChanged(() => IsVisible);
            RaiseCollectionChanged(eventArgs);
        }

        private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs eventArgs)
        {
            // Copying the delegate first keeps the null check and the call on the same delegate,
            // even if handlers are removed in between.
            var localEvent = CollectionChanged;
            if (localEvent != null)
            {
                localEvent(this, eventArgs);
            }
        }

        private void OnCanExecuteChanged(object sender, EventArgs<CommandModel> eventArgs)
        {
            // Visibility depends on CanExecute only under HideDisabled, and HasDefaultCommand only
            // under Sticky, so each is re-announced only in that case.
            if (commandGroup.VisibilityBehavior == InteractionItemVisibilityBehavior.HideDisabled)
            {
                RaisePropertyChanged(() => IsVisible);
            }

            if (commandGroup.DefaultBehavior == DefaultCommandBehavior.Sticky)
            {
                RaisePropertyChanged(() => HasDefaultCommand);
            }

            RaiseCanExecuteChanged(eventArgs);
        }

        private void RaiseCanExecuteChanged(EventArgs<CommandModel> eventArgs)
        {
            var localEvent = CanExecuteChanged;
            if (localEvent != null)
            {
                localEvent(this, eventArgs);
            }
        }

        private void OnCommandExecuted(object sender, EventArgs<CommandModel> eventArgs)
        {
            if (commandGroup.DefaultBehavior == DefaultCommandBehavior.Sticky)
            {
                // Under Sticky behavior the most recently executed command becomes the default.
                DefaultCommand = eventArgs.Value;
            }

            // Forwarded after the default is updated, so listeners see the new DefaultCommand.
            RaiseCommandExecuted(eventArgs);
        }

        private void RaiseCommandExecuted(EventArgs<CommandModel> eventArgs)
        {
            var localEvent = CommandExecuted;
            if (localEvent != null)
            {
                localEvent(this, eventArgs);
            }
        }
    }

    public class CommandGroupModel : CommandGroupModelBase
    {
        public CommandGroupModel(CommandGroup commandGroup) : base(commandGroup)
        {
        }

        /// <summary>
        /// Builds the children with the standard InteractionItemAdapter.
        /// </summary>
        protected override InteractionItemAdapterBase CreateItemAdapter(IEnumerable<IInteractionItem> interactionItems)
        {
            return new InteractionItemAdapter(interactionItems);
        }
    }
}
