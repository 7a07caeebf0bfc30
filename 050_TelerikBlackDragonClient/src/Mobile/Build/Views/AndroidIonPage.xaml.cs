using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Build.Views
{
    [BuildWizardPageExport("BuildWizardAndroidIonPage")]
    public partial class AndroidIonPage : WizardPage
    {
        /// <summary>
        /// Registered as build wizard page "BuildWizardAndroidIonPage".
        /// </summary>
        public AndroidIonPage()
        {
            this.InitializeComponent();
        }
    }
}
