using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Modules.PackageManagement;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.UI.Tabs;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager.Views
{
    /// <summary>
    /// The plugin marketplace of a Cordova project; the Plugins page and the custom web view page open the
    /// package manager on it by its export name.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
    [TabExport(typeof(IPackagesTabView), PackageConstants.CordovaPluginMarketplaceIdentifier, Text = "Plugin Marketplace", After = PackageConstants.BowerPackagesIdentifier)]
    public partial class CordovaPluginMarketplaceTabView : PackagesTabView
    {
        public CordovaPluginMarketplaceTabView()
        {
            this.InitializeComponent();
        }

        [Import]
        public CordovaPluginMarketplaceTabViewModel TabViewModel
        {
            get { return (CordovaPluginMarketplaceTabViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
