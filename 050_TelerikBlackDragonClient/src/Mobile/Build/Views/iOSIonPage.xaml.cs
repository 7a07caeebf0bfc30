/*
 * Code-behind for the build wizard's iOS page, exported under a page key. Its imported view model
 * lives in DataContext, so XAML bindings resolve against it.
 */
using Telerik.BlackDragon.Client.Mobile.iOS.BuildWizard;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Build.Views
{
    [BuildWizardPageExport("BuildWizardiOSIonPage")]
    public partial class iOSIonPage : WizardPage
    {
        public iOSIonPage()
        {
            this.InitializeComponent();
        }

        [Import]
        public iOSIonPageViewModel ViewModel
        {
            get { return (iOSIonPageViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
