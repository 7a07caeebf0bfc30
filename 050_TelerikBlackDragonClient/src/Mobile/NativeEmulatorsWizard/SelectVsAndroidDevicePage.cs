/*
 * Wizard page that lets the user select an Android device, with MEF supplying its view model.
 */
namespace Telerik.BlackDragon.Client.Mobile.NativeEmulatorsWizard {
    using System.ComponentModel.Composition;
    using System.Windows;
    using Microsoft.VisualStudio.Shell.Interop;
    using UI.Wizard;
    using Telerik.BlackDragon.Client.Mobile.Android.Emulator.ViewModels;

    /// <summary>
    /// Interaction logic for SelectVsAndroidDevicePage.xaml
    /// </summary>
    [WizardPageExport("NativeEmulatorsWizardPage", "SelectVsAndroidDevicePage")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SelectVsAndroidDevicePage : WizardPage {
        public SelectVsAndroidDevicePage() {
            this.InitializeComponent();
        }

        /// <summary>
        /// MEF sets this property, which stores the view model as DataContext for the XAML
        /// bindings. The getter casts, so a DataContext of another type throws.
        /// </summary>
        [Import]
        public SelectVsAndroidDeviceViewModel ViewModel
        {
            get { return (SelectVsAndroidDeviceViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
