using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Modules.Cordova;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Mobile
{
    [Export(typeof(IPluginVariablesHelper))]
    public class CurrentProjectPluginVariablesHelper : CurrentProjectPluginVariablesHelperBase
    {
        [Import]
        public ISolutionExplorerSelectionService SolutionExplorerSelectionService { get; set; }
        #region Methods

        /// <summary>
        /// Returns null when the selection is not an WelmelinProjectNode or nothing is selected;
        /// callers must handle a null result.
        /// </summary>
        protected override IProjectMetadata GetCurrentProjectMetadata()
        {
            var currentProject = this.SolutionExplorerSelectionService.CurrentProject<WelmelinProjectNode>();
            if (currentProject == null)
            {
                return null;
            }

            return currentProject.Metadata;
        }

        #endregion
    }
}
