using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Modules.Cordova.ViewModels;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager
{
    /// <summary>
    /// The plugin marketplace tab of a Cordova project: plugins go into the metadata of the project selected in
    /// Solution Explorer.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class CordovaPluginMarketplaceTabViewModel : CordovaPluginMarketplaceTabViewModelBase
    {
        [Import]
        public ISolutionExplorerSelectionService SelectionService { get; set; }

        protected override IWelmelinProject ProjectNode
        {
            get { return this.SelectionService.CurrentProject<WelmelinProjectNode>(); }
        }
    }
}
