using Telerik.BlackDragon.Client.Mobile.Core.UI.Publish;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Publish.Pages.WP8
{
    [PublishPageExport("PublishWizardWindowsStoreBuildPage")]
    public partial class PublishWizardWP8 : WizardPage
    {
        /// <summary>
        /// Exported as PublishWizardWindowsStoreBuildPage, although the class is named
        /// PublishWizardWP8. The content comes entirely from the XAML.
        /// </summary>
        public PublishWizardWP8()
        {        
            this.InitializeComponent();
        }
    }
}
