using Telerik.BlackDragon.Client.Mobile.Core.UI.BuildWizard;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Build.Views
{
    [BuildWizardPageExport("BuildWizardAndroidBuildPage")]
    public partial class AndroidBuildPage : WizardPage
    {
        /// <summary>
        /// Exported to the build wizard under the page key BuildWizardAndroidBuildPage.
        /// </summary>
        public AndroidBuildPage()
        {
            InitializeComponent();
        }
    }
}
