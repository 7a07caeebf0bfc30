/*
 * Presents an ordered, observable collection of view models that mirrors a source sequence of
 * interaction items. The constructor builds a model for every current item. If the source raises
 * collection-change notifications, the models are then kept in step with it. An add creates one
 * model, a remove finds the model by identifier and disposes it, and any other change rebuilds
 * everything. Command models have their CanExecuteChanged and CommandExecuted events re-raised as
 * this adapter's own, and changes to the model collection are re-raised as this adapter's
 * CollectionChanged. Dispose detaches from the source and disposes the models that remain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Common.Collections;

namespace Telerik.BlackDragon.Client.UI
{
    public abstract class InteractionItemAdapterBase : IObservableEnumerable<InteractionItemModelBase>, ICommandModel, IDisposable
    {
        private readonly IEnumerable<IInteractionItem> interactionItems;
        private readonly OrderedObservableCollection<InteractionItemModelBase> interactionModels;

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public event EventHandler<EventArgs<CommandModel>> CanExecuteChanged;

        public event EventHandler<EventArgs<CommandModel>> CommandExecuted;

        protected InteractionItemAdapterBase(IEnumerable<IInteractionItem> interactionItems)
        {
            this.interactionItems = interactionItems;

            // The orderer is handed each model's underlying Item, so a model's position comes from
            // its source item, not from the order of insertion.
            var interactionItemOrderer = new AdaptingOrderer<InteractionItemModelBase, IInteractionItem>(model => model.Item);
            this.interactionModels = new OrderedObservableCollection<InteractionItemModelBase>(interactionItemOrderer);

            // Reset calls the abstract CreateInteractionModelCore from this base constructor,
            // before any derived constructor body runs. Overrides must not rely on state set in
            // the derived constructor.
            this.Reset();
            this.interactionModels.CollectionChanged += this.OnInteractionModelsCollectionChanged;
            // Only sources that implement INotifyCollectionChanged are tracked. Any other source
            // is copied once into the models at construction.
            this.AttachCollectionEvents();
        }

        private void OnInteractionModelsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.RaiseCollectionChanged(e);
        }

        public IEnumerator<InteractionItemModelBase> GetEnumerator()
        {
            return this.interactionModels.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        protected abstract InteractionItemModelBase CreateInteractionModelCore(IInteractionItem interactionItem);

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DetachCollectionEvents();
                // The models are disposed but left in the collection.
                foreach (var model in this.interactionModels)
                {
                    model.Dispose();
                }
            }
        }

        private void AttachCollectionEvents()
        {
            INotifyCollectionChanged notifyCollectionChanged = this.interactionItems as INotifyCollectionChanged;
            if (notifyCollectionChanged != null)
            {
                notifyCollectionChanged.CollectionChanged += this.OnInteractionItemsCollectionChanged;
            }
        }

        private void DetachCollectionEvents()
        {
            INotifyCollectionChanged notifyCollectionChanged = this.interactionItems as INotifyCollectionChanged;
            if (notifyCollectionChanged != null)
            {
                notifyCollectionChanged.CollectionChanged -= this.OnInteractionItemsCollectionChanged;
            }
        }

        private InteractionItemModelBase CreateInteractionModel(IInteractionItem interactionItem)
        {
            // Whatever the override returns is used as is; only results that implement
            // ICommandModel get their events forwarded.
            InteractionItemModelBase model = this.CreateInteractionModelCore(interactionItem);

            ICommandModel commandModel = model as ICommandModel;
            if (commandModel != null)
            {
                commandModel.CanExecuteChanged += this.OnCanExecuteChanged;
                commandModel.CommandExecuted += this.OnCommandExecuted;
            }

            return model;
        }

        private void OnInteractionItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            switch (eventArgs.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only NewItems[0] becomes a model, so each Add notification is expected to
                    // carry a single item.
                    this.interactionModels.Add(this.CreateInteractionModel((IInteractionItem)eventArgs.NewItems[0]));
                    break;
                case NotifyCollectionChangedAction.Remove:
                    // Removal matches on Identifier, not on reference. Single throws if no model,
                    // or more than one model, has that identifier, so identifiers must be unique
                    // among the models.
                    string identifier = ((IInteractionItem)eventArgs.OldItems[0]).Identifier;
                    this.Remove(identifier);
                    break;
                // Replace and Move fall through to this branch as well, and every model is
                // rebuilt.
                case NotifyCollectionChangedAction.Reset:
                default:
                    this.Reset();
                    break;
            }
        }

        private void Remove(string identifier)
        {
            InteractionItemModelBase model = this.interactionModels.Single(i => i.Identifier == identifier);
            this.Remove(model);
        }

        private void Remove(InteractionItemModelBase model)
        {
            // The model's events are detached before it is disposed, so it no longer raises into
            // this adapter.
            this.interactionModels.Remove(model);
            ICommandModel commandModel = model as ICommandModel;
            if (commandModel != null)
            {
                commandModel.CanExecuteChanged -= this.OnCanExecuteChanged;
                commandModel.CommandExecuted -= this.OnCommandExecuted;
            }

            model.Dispose();
        }

        private void Reset()
        {
            // ToArray takes a snapshot because Remove changes the collection; looping over the
            // live collection would throw.
            foreach (var model in this.interactionModels.ToArray())
            {
                this.Remove(model);
            }

            foreach (var newInteractionItemModel in this.interactionItems)
            {
                this.interactionModels.Add(this.CreateInteractionModel(newInteractionItemModel));
            }
        }

        private void RaiseCollectionChanged(NotifyCollectionChangedEventArgs eventArgs)
        {
            var handlers = this.CollectionChanged;
            if (handlers != null)
            {
                handlers(this, eventArgs);
            }
        }

        /// <summary>
        /// The original args are passed on, so the payload still names the CommandModel even though
        /// the sender becomes this adapter.
        /// </summary>
        private void OnCanExecuteChanged(object sender, EventArgs<CommandModel> eventArgs)
        {
            var handlers = this.CanExecuteChanged;
            if (handlers != null)
            {
                handlers(this, eventArgs);
            }
        }

        private void OnCommandExecuted(object sender, EventArgs<CommandModel> eventArgs)
        {
            var handlers = this.CommandExecuted;
            if (handlers != null)
            {
                handlers(this, eventArgs);
            }
        }
    }
}
