/*
 * Code-behind for the NPM tab of the packages window, exported as an IPackagesTabView for one
 * project type under the name the Plugin Marketplace tab orders itself after.
 */
using Telerik.BlackDragon.Client.Modules.PackageManagement;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.UI.Tabs;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager.Views
{
	[PartCreationPolicy(CreationPolicy.NonShared)]
    [ProjectType("f0a65104-d4f4-4012-b799-f612d75820f6")]
    [TabExport(typeof(IPackagesTabView), "NPMPackages", Text = "NPM")]
	public partial class NpmPackagesTabView : PackagesTabView
	{
		public NpmPackagesTabView()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// The imported view model becomes the DataContext that the tab's bindings read.
		/// </summary>
		[Import]
		public NpmPackagesTabViewModel TabViewModel
		{
			get { return (NpmPackagesTabViewModel)this.DataContext; }
			set { this.DataContext = value; }
		}
	}
}
