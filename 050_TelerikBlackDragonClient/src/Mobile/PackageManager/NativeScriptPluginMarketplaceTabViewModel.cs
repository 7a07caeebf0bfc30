using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Modules.NativeScript.ViewModels;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager
{
    /// <summary>
    /// The plugin marketplace tab of a NativeScript project: plugins go into the package.json of the project
    /// selected in Solution Explorer.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class NativeScriptPluginMarketplaceTabViewModel : NativeScriptPluginMarketplaceTabViewModelBase
    {
        [Import]
        public ISolutionExplorerSelectionService SelectionService { get; set; }

        protected override IWelmelinProject ProjectNode
        {
            get { return this.SelectionService.CurrentProject<WelmelinProjectNode>(); }
        }
    }
}
