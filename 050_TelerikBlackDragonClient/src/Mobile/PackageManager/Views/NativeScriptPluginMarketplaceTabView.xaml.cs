/*
 * Code-behind for the Plugin Marketplace tab of the packages window, exported as an
 * IPackagesTabView for one project type and ordered after the NPM tab, with a new instance for
 * each import.
 */
using Telerik.BlackDragon.Client.Modules.PackageManagement;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.UI.Tabs;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager.Views
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ProjectType("f0a65104-d4f4-4012-b799-f612d75820f6")]
	[TabExport(typeof(IPackagesTabView), "NativeScriptPluginMarketplace", Text = "Plugin Marketplace", After = "NPMPackages")]
	public partial class NativeScriptPluginMarketplaceTabView : PackagesTabView
    {
		public NativeScriptPluginMarketplaceTabView()
        {
			this.InitializeComponent();
        }

		/// <summary>
		/// The view model is kept only in DataContext, so the getter throws a cast error if
		/// DataContext holds another type.
		/// </summary>
		[Import]
		public NativeScriptPluginMarketplaceTabViewModel TabViewModel
		{
			get { return (NativeScriptPluginMarketplaceTabViewModel)this.DataContext; }
			set { this.DataContext = value; }
		}
    }
}
