/*
 * Page of the NativeEmulatorsWizardPage wizard, registered under SelectAndroidVirtualDevicePage
 * without the extra true flag that the main page passes. A new page is created for each import.
 * The imported SelectAndroidVirtualDeviceViewModel is kept as the DataContext, so the XAML binds
 * to it.
 */
using Telerik.BlackDragon.Client.Mobile.ViewModels;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Mobile.Android.Emulator;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Common.Settings;
using Telerik.BlackDragon.Common.Data.MobileService;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Views;
using Telerik.BlackDragon.Client.Mobile.Android.Emulator.ViewModels;
 

namespace Telerik.BlackDragon.Client.Mobile.NativeEmulatorsWizard
{
    /// <summary>
    /// Interaction logic for SelectAndroidVirtualDevicePage.xaml
    /// </summary>
    [WizardPageExport("NativeEmulatorsWizardPage",
        "SelectAndroidVirtualDevicePage")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SelectAndroidVirtualDevicePage : WizardPage
    {
        public SelectAndroidVirtualDevicePage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// MEF sets this property after the constructor has run, so the page shows no bound data
        /// until the import is satisfied.
        /// </summary>
        [Import]
        public SelectAndroidVirtualDeviceViewModel ViewModel
        {
            // The cast throws if something else put a different type into the DataContext, and it
            // returns null before the import.
            get { return (SelectAndroidVirtualDeviceViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
