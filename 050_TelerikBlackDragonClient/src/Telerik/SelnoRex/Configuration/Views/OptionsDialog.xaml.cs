/*
 * Code-behind for the options dialog. MEF creates a new instance for each request, and the
 * imported view model becomes the DataContext, so the XAML bindings and this code share it.
 * Selecting a tree node makes its descriptor the current page, and NavigateTo passes a page path
 * on to the view model.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.Modules.Dialogs;

namespace Telerik.SelnoRex.Configuration.Views
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class OptionsDialog
    {
        /// <summary>
        /// The same DataContext seen as the base view model type; it is null until the import sets
        /// it.
        /// </summary>
        private ConfigurationDialogViewModelBase ViewModel
        {
            get { return DataContext as ConfigurationDialogViewModelBase; }
        }

        /// <summary>
        /// The dialog's view model; OK saves the settings through it, Cancel cancels them.
        /// </summary>
        [Import]
        public UserConfigurationDialogViewModel ConfigurationViewModel
        {
            get { return this.DataContext as UserConfigurationDialogViewModel; }
            set { this.DataContext = value; }
        }

        public OptionsDialog()
        {
            InitializeComponent();
        }

        public void NavigateTo(string pagePath)
        {
            ViewModel.NavigateTo(pagePath);
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs eventArgs)
        {
            var selectedItem = eventArgs.AddedItems.OfType<BlackDragon.Client.Modules.ConfigurationTreeNode>().FirstOrDefault();
            if (selectedItem != null)
            {
                ViewModel.CurrentPageDescriptor = selectedItem.Item;
                // When the chosen descriptor yields no page, the node is expanded instead so its
                // children show.
                if (ViewModel.CurrentPage == null)
                {
                    selectedItem.IsExpanded = true;
                }
            }
        }
    }
}
