namespace Telerik.BlackDragon.Client.Mobile.NativeEmulatorsWizard {
    using System.ComponentModel.Composition;
    using System.Windows;
    using Microsoft.VisualStudio.Shell.Interop;
    using UI.Wizard;

    /// <summary>
    /// Interaction logic for SelectVsAndroidDevicePage.xaml
    /// </summary>
    [WizardPageExport("NativeEmulatorsWizardPage", "SelectVsAndroidDevicePage")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SelectVsAndroidDevicePage : WizardPage {
        public SelectVsAndroidDevicePage() {
            this.InitializeComponent();
        }
    }
}
