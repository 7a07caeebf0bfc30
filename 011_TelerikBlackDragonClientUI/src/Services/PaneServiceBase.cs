using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.UI.Panes;

namespace Telerik.BlackDragon.Client.UI.Services
{
    /// <summary>
    /// A service that manages displayed panes.
    /// </summary>
    public abstract class PaneServiceBase<TPane> 
        : IPaneService<TPane>, 
          IPartImportsSatisfiedNotification
        where TPane : IPane
    {
        private readonly ObservableCollection<IInteractable> importedPanes;
        private readonly ImportCollectionAdapter<TPane, IInteractable, IInteractable> importAdapter;

        private TPane currentPane;

        private readonly IInteractionContext interactionContext;

        /// <summary>
        /// Occurs when the current pane changes.
        /// </summary>
        /// <summary>
        /// Imported panes become items only while the interaction context supports their metadata;
        /// a change of its condition re-checks them.
        /// </summary>
        protected PaneServiceBase(IInteractionContext interactionContext)
        {
            this.importedPanes = new ObservableCollection<IInteractable>();
            this.interactionContext = interactionContext;
            this.interactionContext.ConditionChanged += this.OnInteractionContextConditionChanged;
            this.importAdapter = new ImportCollectionAdapter<TPane, IInteractable, IInteractable>(
                this.importedPanes,
                this.ImportPane,
                this.interactionContext.IsSupported);
        }

        public event EventHandler CurrentPaneChanged;

        /// <summary>
        /// Occurs when the collection of panes changes.
        /// </summary>
        public event NotifyCollectionChangedEventHandler PanesChanged
        {
            // Subscriptions go straight to the underlying collection, so handlers receive that
            // collection as sender.
            add { this.importedPanes.CollectionChanged += value; }
            remove { this.importedPanes.CollectionChanged -= value; }
        }

        /// <summary>
        /// Gets the panes displayed by this pane service.
        /// </summary>
        public IEnumerable<TPane> Panes
        {
            // Every stored item must also be a TPane; Cast throws InvalidCastException on the
            // first item that is not.
            get { return this.importedPanes.Cast<TPane>(); }
        }

        /// <summary>
        /// Gets/sets the currently displayed pane.
        /// </summary>
        public TPane CurrentPane
        {
            get { return this.currentPane; }
            set
            {
                // object.Equals avoids raising the event when nothing changed, including when both
                // values are null.
                if (!object.Equals(currentPane, value))
                {
                    this.currentPane = value;
                    this.RaiseCurrentPaneChanged();
                }
            }
        }

        #region MEF imports

        /// <summary>
        /// Gets the imported panes.
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        public ImportCollection<TPane> ImportedPanes
        {
            // AllowRecomposition lets MEF update this collection when parts are added or removed
            // after startup.
            get { return this.importAdapter.Imports; }
        }

        /// <summary>
        /// Imports the panes.
        /// </summary>
        /// <param name="lazyImport">The imported pane.</param>
        /// <returns>The imported pane to register with the command service.</returns>
        protected abstract IInteractable ImportPane(Lazy<TPane, IInteractable> lazyImport);

        #endregion

        /// <summary>
        /// Forwarded to the adapter so it can process the imports once MEF has finished setting
        /// them.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.importAdapter.OnImportsSatisfied();
        }

        #region Handlers

        private void OnInteractionContextConditionChanged(object sender, EventArgs e)
        {
            this.importAdapter.OnConditionChanged();
        }
        #endregion

        #region Helpers

        private void RaiseCurrentPaneChanged()
        {
            // The handler is copied first so an unsubscribe between the null check and the call
            // cannot cause a NullReferenceException.
            var handler = this.CurrentPaneChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
