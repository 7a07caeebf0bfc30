using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Build.Views
{
    [BuildWizardPageExport("BuildWizardWP8IonPage")]
    public partial class WP8IonPage : WizardPage
    {
        /// <summary>
        /// Registered as build wizard page "BuildWizardWP8IonPage".
        /// </summary>
        public WP8IonPage()
        {
            this.InitializeComponent();
        }
    }
}
