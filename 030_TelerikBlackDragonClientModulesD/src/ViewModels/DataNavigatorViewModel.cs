/*
 * Keeps the navigator's node list, its selection, the properties pane flag and the context menu.
 * Loading and clearing nodes run synchronously on the imported synchronization context, so a
 * caller on any thread blocks until the items are replaced. Once imports are satisfied, a command
 * builder backed by the command service feeds the context menu. The menu is rebuilt on every
 * selection change from the selected node's own items and always ends with the refresh command,
 * which only raises ContentInvalidated for listeners to reload.
 */
namespace Telerik.BlackDragon.Client.Modules.DataNavigator.ViewModels
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Threading;
    using System.Windows.Input;
    using CommandModel;
    using ItemNodes;
    using Telerik.BlackDragon.Client.Services;
    using UI;
    using UI.Commands;
    using UI.ViewModels;

    [Export]
    public class DataNavigatorViewModel : ItemSelectionViewModel<DataNavigatorNode>, IPartImportsSatisfiedNotification
    {
        private readonly DelegateCommand refreshContentCommand;
        private ICommandBuilder commandBuilder;
        private InteractionItemAdapter commandAdapter;
        private bool propertiesVisible;

        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        [Import]
        public ICommandService CommandService { get; set; }

        public DataNavigatorViewModel()
        {
            this.refreshContentCommand = new DelegateCommand(this.RaiseContentInvalidated);
        }

        public void OnImportsSatisfied()
        {
            // RegisterContextMenuItems needs commandBuilder, which is set only here, so it relies
            // on imports being satisfied before any selection change.
            this.commandBuilder = new CommandBuilder(this.CommandService);
            // ContextMenuItems returns this same adapter, built over the builder's Items.
            this.commandAdapter = new InteractionItemAdapter(this.commandBuilder.Items);
            this.RegisterContextMenuItems();
        }

        public ICommand RefreshContentCommand
        {
            get
            {
                return this.refreshContentCommand;
            }
        }

        public IEnumerable ContextMenuItems
        {
            get
            {
                return this.commandAdapter;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the properties for the specified Item are visible.
        /// </summary>
        /// <value>
        /// The properties visible.
        /// </value>
        public bool PropertiesVisible
        {
            get
            {
                return propertiesVisible;
            }
            set
            {
                // A notification is raised only on an actual change, so setting the same value
                // twice raises at most one event.
                if (propertiesVisible != value)
                {
                    propertiesVisible = value;
                    this.RaisePropertyChanged("PropertiesVisible");
                }
            }
        }

        public event EventHandler ContentInvalidated;

        private void RaiseContentInvalidated()
        {
            // Copying the delegate to a local keeps a handler removed on another thread, between
            // the check and the call, from leading to a call on null.
            var contentInvalidated = this.ContentInvalidated;
            if (contentInvalidated != null)
            {
                contentInvalidated(this, EventArgs.Empty);
            }
        }

        public void ClearNavigatorNodes()
        {
            // Send blocks until the delegate has run on the context's thread.
            this.SynchronizationContext.Send(() =>
            {
                this.ClearNavigatorNodesCore();
            });
        }

        public void LoadNavigatorNodes(IEnumerable<DataNavigatorNode> dataNavigatorNodes)
        {
            this.SynchronizationContext.Send(() =>
            {
                // Clearing and loading run in one delegate on the context's thread, so the new
                // nodes replace the old ones with no step in between for the view to show.
                this.ClearNavigatorNodesCore();
                this.LoadItems(dataNavigatorNodes);
            });
        }

        protected override void OnSelectedItemChanged(EventArgs eventArgs)
        {
            base.OnSelectedItemChanged(eventArgs);
            this.RegisterContextMenuItems();
        }

        private void ClearNavigatorNodesCore()
        {
            this.SelectedItems.Clear();
            this.ProtectedItems.Clear();
        }
                
        private void RegisterContextMenuItems()
        {
            // Clearing first drops the previous node's commands; for example, a node with two
            // context items yields three entries: its two, then Refresh.
            this.commandBuilder.Clear();
            if (this.HasSelectedItem)
            {
                foreach (var interactionItemContainer in this.SelectedItem.ContextMenuItems)
                {
                    this.commandBuilder.Add(interactionItemContainer.Item);
                }
            }

            // Added even when nothing is selected, so the menu always has at least the refresh
            // entry.
            this.commandBuilder.AddCommand(DataNavigatorConstants.RefreshDataNavigatorIdentifier);
        }
    }
}
