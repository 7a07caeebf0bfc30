using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Modules.PackageManagement;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.UI.Tabs;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager.Views
{
    /// <summary>
    /// The Bower packages of a Cordova project.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9")]
    [TabExport(typeof(IPackagesTabView), PackageConstants.BowerPackagesIdentifier, Text = "Bower", After = PackageConstants.KendoPackagesIdentifier)]
    public partial class BowerPackagesTabView : PackagesTabView
    {
        public BowerPackagesTabView()
        {
            this.InitializeComponent();
        }

        [Import]
        public BowerPackagesTabViewModel TabViewModel
        {
            get { return (BowerPackagesTabViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
