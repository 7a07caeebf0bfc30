/*
 * Opens and closes the properties pane by setting the visibility flag on the shared navigator view
 * model. One overload selects the given node first so that the pane shows it.
 */
namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Services
{
    using System.ComponentModel.Composition;
    using ItemNodes;
    using ViewModels;

    [Export(typeof(IPropertiesService))]
    internal class PropertiesService : IPropertiesService
    {
        [Import]
        public DataNavigatorViewModel DataNavigatorViewModel { get; set; }

        public void OpenProperties(DataNavigatorNode dataNavigatorNode)
        {
            DataNavigatorViewModel.SelectedItem = dataNavigatorNode;
            DataNavigatorViewModel.PropertiesVisible = true;
        }

        /// <summary>
        /// Leaves the current selection as it is and only shows the pane.
        /// </summary>
        public void OpenProperties()
        {
            DataNavigatorViewModel.PropertiesVisible = true;
        }

        public void CloseProperties()
        {
            DataNavigatorViewModel.PropertiesVisible = false;
        }
    }
}
