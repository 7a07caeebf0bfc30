/*
 * A view model that mirrors an imported pane service's panes into a locally ordered collection and
 * passes the current pane through to that service. MEF must set PaneService before
 * OnImportsSatisfied runs. From then on, the service's collection and current-pane events keep
 * this view model in step, so bindings see updates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.Services;

namespace Telerik.BlackDragon.Client.UI.Panes
{
    /// <summary>
    /// A base class for the pane presenters.
    /// </summary>
    public abstract class PanePresenterViewModelBase<TPane> 
        : NotificationObject,
          IPartImportsSatisfiedNotification
        where TPane : IPane
    {
        /// <summary>
        /// Holds the ordered mirror of the service's panes. Only this class changes it.
        /// </summary>
        private readonly ObservableCollection<TPane> panes;
        private ReadOnlyObservableCollection<TPane> readOnlyPanes;

        /// <summary>
        /// Gets the panes.
        /// </summary>
        public IEnumerable<TPane> Panes
        {
            // The read-only wrapper is created on first access and reused. Callers see live
            // changes but cannot add or remove panes.
            get
            {
                if (this.readOnlyPanes == null)
                {
                    this.readOnlyPanes = new ReadOnlyObservableCollection<TPane>(this.panes);
                }

                return this.readOnlyPanes;
            }
        }

        /// <summary>
        /// Gets/sets the current pane.
        /// </summary>
        public TPane CurrentPane
        {
            // No local state is kept here. Before MEF sets PaneService, both the get and the set
            // throw a NullReferenceException.
            get { return this.PaneService.CurrentPane; }
            set { this.PaneService.CurrentPane = value; }
        }

        /// <summary>
        /// Gets the command that clears the current pane.
        /// </summary>
        public ICommand ClearCurrentPaneCommand { get; private set; }
        #region MEF imports

        /// <summary>
        /// Gets/sets the pane service.
        /// </summary>
        [Import]
        internal IPaneService<TPane> PaneService { get; set; }

        #endregion

        /// <summary>
        /// Initializes the <see cref="PanePresenterViewModelBase&lt;TPane&gt;"/> class.
        /// </summary>
        public PanePresenterViewModelBase()
        {
            // Each pane is cast to IInteractable to decide its position, so a pane that does not
            // implement IInteractable makes the cast fail when it is added.
            this.panes = new OrderedObservableCollection<TPane>(
                new AdaptingOrderer<TPane, IInteractable>(pane => (IInteractable)pane));

            this.ClearCurrentPaneCommand = new DelegateCommand(this.OnClearCurrentPane);
        }

        #region Handlers

        private void OnClearCurrentPane()
        {
            // Sets the pane to null for reference types. The service raises a change only if a
            // pane was actually selected.
            this.CurrentPane = default(TPane);
        }

        #endregion

        #region IPartImportsSatisfiedNotification Implementation

        /// <summary>
        /// Called when the imports on the object are completed.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // Subscribes before copying, so panes added to the service from this point reach the
            // mirror through OnPanesChanged.
            this.PaneService.PanesChanged += this.OnPanesChanged;
            this.PaneService.CurrentPaneChanged += this.OnCurrentPaneChanged;

            // ToArray takes a snapshot, so the loop does not enumerate the service's live
            // collection while adding.
            foreach (var pane in this.PaneService.Panes.ToArray())
            {
                this.panes.Add(pane);
            }
        }

        #region Handlers

        private void OnPanesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    // Only the first item of an Add or Remove notification is mirrored. For
                    // example, an Add carrying two panes adds just the first one.
                    this.panes.Add((TPane)e.NewItems[0]);
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    this.panes.Remove((TPane)e.OldItems[0]);
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    this.panes.Clear();
                    break;
                // Replace and Move notifications change nothing here.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                default:
                    break;
            }
        }

        /// <summary>
        /// The value lives in the service, so this just tells bindings to read CurrentPane again.
        /// </summary>
        private void OnCurrentPaneChanged(object sender, EventArgs eventArgs)
        {
            this.RaisePropertyChanged(() => this.CurrentPane);
        }

        #endregion

        #endregion
    }
}
