/*
 * Adds a "Kendo UI" tab to the package manager for one project type. It is exported under
 * IPackagesTabView with the identifier "KendoPackages", and its imported view model is stored as
 * the DataContext.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Modules.PackageManagement;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.UI.Tabs;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager.Views
{
  [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
  [TabExport(typeof(IPackagesTabView), "KendoPackages", Text = "Kendo UI")]
  [PartCreationPolicy(CreationPolicy.NonShared)]
  public partial class KendoPackagesTabView : PackagesTabView
    {
        public KendoPackagesTabView()
        {
            this.InitializeComponent();
        }

        [Import]
        public KendoPackagesTabViewModel TabViewModel
        {
            // The getter casts the DataContext back, so it throws if some other object has been
            // assigned to DataContext.
            get { return (KendoPackagesTabViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
