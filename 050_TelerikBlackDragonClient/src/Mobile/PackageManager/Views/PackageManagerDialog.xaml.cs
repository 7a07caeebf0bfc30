/*
 * Provides the package manager dialog as an IPackageManager, with a new instance for each import.
 * The dialog's DataContext holds its view model, and SelectTab passes tab selection to that view
 * model and returns the chosen tab's view.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels;
using Telerik.BlackDragon.Client.UI;
using Telerik.BlackDragon.Client.UI.Tabs;

namespace Telerik.BlackDragon.Client.Mobile.PackageManager.Views
{
    [Export(typeof(IPackageManager))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class PackageManagerDialog : Dialog, IPackageManager
    {
        /// <summary>
        /// A direct cast, so a DataContext of another type throws InvalidCastException, while an
        /// unset DataContext yields null.
        /// </summary>
        private PackageManagerViewModel ViewModel => (PackageManagerViewModel) this.DataContext;

        /// <summary>
        /// The tab strip (one tab per exported package tab view) and its search text.
        /// </summary>
        [Import]
        public PackageManagerViewModel PackageManagerViewModel
        {
            get { return this.ViewModel; }
            set { this.DataContext = value; }
        }

        public PackageManagerDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Returns null when the view model finds no tab for the identifier, and also when the
        /// tab's content is not an IPackagesTabView.
        /// </summary>
        public IPackagesTabView SelectTab(string identifier)
        {
            var tab = this.ViewModel.SelectTab(identifier);

            if (tab == null)
            {
                return null;
            }

            return tab.Content as IPackagesTabView;
        }
    }
}
