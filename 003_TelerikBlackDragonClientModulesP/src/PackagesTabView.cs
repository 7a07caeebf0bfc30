/*
 * Abstract WPF control base for package tabs, exposing its DataContext as the tab's view model.
 */
using System.Windows.Controls;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement
{
    public abstract class PackagesTabView : UserControl, Mobile.IPackagesTabView
    {
        protected PackagesTabView()
        {
        }

        public Mobile.IPackagesTabViewModel ViewModel
        {
            get
            {
                // A DataContext of any other type throws InvalidCastException here, while a null
                // DataContext returns null.
                return (Mobile.IPackagesTabViewModel)this.DataContext;
            }
        }
    }
}
