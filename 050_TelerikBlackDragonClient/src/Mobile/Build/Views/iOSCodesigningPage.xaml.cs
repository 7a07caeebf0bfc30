/*
 * Supplies the build wizard page exported as BuildWizardiOSCodesigningPage, with a new instance
 * for each import. Its injected view model is kept as DataContext, and reading ViewModel throws if
 * DataContext holds another type.
 */
using Telerik.BlackDragon.Client.Mobile.ViewModels;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Build.Views
{
    [BuildWizardPageExport("BuildWizardiOSCodesigningPage")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class iOSCodesigningPage : WizardPage
    {
        public iOSCodesigningPage()
        {
            InitializeComponent();
        }

        [Import]
        public iOSCodesigningPageViewModel ViewModel
        {
            get { return (iOSCodesigningPageViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
