/*
 * Page of the NativeEmulatorsWizardPage wizard, registered under
 * iOSNativeSimulatorConfigurationItem and created anew for each import. Its imported
 * NativeSimulatorConfigurationViewModel is stored as the DataContext for the XAML bindings.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Client.Mobile.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.NativeEmulatorsWizard
{
    /// <summary>
    /// Interaction logic for iOSNativeSimulatorConfigurationView.xaml
    /// </summary>
    [WizardPageExport("NativeEmulatorsWizardPage", "iOSNativeSimulatorConfigurationItem")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class iOSNativeSimulatorConfigurationView : WizardPage
    {
        public iOSNativeSimulatorConfigurationView()
        {
            this.InitializeComponent();
        }

        [Import]
        public NativeSimulatorConfigurationViewModel ViewModel
        {
            // The cast returns null before the import is set, and it throws if the DataContext
            // holds another type.
            get { return (NativeSimulatorConfigurationViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
