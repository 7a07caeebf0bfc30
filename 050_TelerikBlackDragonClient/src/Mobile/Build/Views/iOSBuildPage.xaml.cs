/*
 * Supplies the build wizard page exported as BuildWizardiOSBuildPage. MEF sets its view model into
 * DataContext, and the getter's hard cast throws if DataContext holds another type.
 */
using Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.BuildWizard;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Build.Views
{
    [BuildWizardPageExport("BuildWizardiOSBuildPage")]
    public partial class iOSBuildPage : WizardPage
    {
        public iOSBuildPage()
        {
            InitializeComponent();
        }

        [Import]
        public iOSBuildPageViewModel ViewModel
        {
            get { return (iOSBuildPageViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
