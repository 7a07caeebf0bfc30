using System.Collections.Generic;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Common.Data.TamService;

namespace Telerik.BlackDragon.Client.Mobile.Publish
{
    /// <summary>
    /// Interaction logic for PublishConfigurationView.xaml
    /// </summary>
    public partial class PublishConfigurationView : UserControl
    {
        /// <summary>
        /// Shows the AppManager publish settings of its DataContext, a PublishAdvancedConfigurationViewModel.
        /// </summary>
        public PublishConfigurationView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The groups checked in the list are the view model's selected groups, which the app is published to.
        /// </summary>
        private void OnGroupsSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedGroups = (ICollection<TamGroupData>)((PublishAdvancedConfigurationViewModel)this.DataContext).SelectedGroups;
            foreach (TamGroupData group in e.RemovedItems)
            {
                selectedGroups.Remove(group);
            }

            foreach (TamGroupData group in e.AddedItems)
            {
                selectedGroups.Add(group);
            }
        }
    }
}
