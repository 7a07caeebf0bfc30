using System.Collections.Specialized;
using System.ComponentModel.Composition;

using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Modules.DataNavigator.ItemNodes;
using Telerik.BlackDragon.Client.Modules.DataNavigator.ViewModels;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Commands
{
    /// <summary>
    /// Base class for commands that operate with <see cref="DataNavigatorNode"/> instances.
    /// </summary>
    /// <typeparam name="TDataNavigatorNode">The type of the data navigator node.</typeparam>
    public abstract class DataNavigatorNodeCommandBase<TDataNavigatorNode> : CommandBase<TDataNavigatorNode>, IPartImportsSatisfiedNotification
        where TDataNavigatorNode : DataNavigatorNode
    {
        /// <summary>
        /// Gets or sets a <see cref="DataNavigatorViewModel"/> instance.
        /// </summary>
        [Import]
        public DataNavigatorViewModel DataNavigatorViewModel { get; set; }

        /// <inheritdoc/>
        public void OnImportsSatisfied() => this.DataNavigatorViewModel.SelectedItemsChanged += this.OnSelectionChanged;

        /// <inheritdoc/>
        public override bool CanExecute(object commandParameter)
        {
            // A null parameter means the command was invoked without context, such as from a
            // toolbar, so the current tree selection is used instead.
            if (commandParameter == null)
            {
                commandParameter = this.DataNavigatorViewModel.SelectedItem;
            }

            // A parameter of any other node type makes the command unavailable rather than
            // throwing.
            var dataNavigatorNode = commandParameter as TDataNavigatorNode;
            return dataNavigatorNode != null
                && this.CanExecute(dataNavigatorNode);
        }

        /// <inheritdoc/>
        protected override void ExecuteCore(object commandParameter)
        {
            // Same fallback as CanExecute, so Execute acts on the node that CanExecute checked.
            if (commandParameter == null)
            {
                commandParameter = this.DataNavigatorViewModel.SelectedItem;
            }

            var dataNavigatorNode = commandParameter as TDataNavigatorNode;
            // A mismatched node is ignored without error.
            if (dataNavigatorNode != null)
            {
                this.ExecuteCore(dataNavigatorNode);
            }
        }

        /// <summary>
        /// Refreshes availability on every selection change, because CanExecute depends on the
        /// selected node.
        /// </summary>
        private void OnSelectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs) => this.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Base class for commands that operate with <see cref="DataNavigatorNode"/> instances.
    /// </summary>
    public abstract class DataNavigatorNodeCommandBase : DataNavigatorNodeCommandBase<DataNavigatorNode>
    {
    }
}
