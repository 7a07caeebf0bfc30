using Telerik.BlackDragon.Client.Mobile.Core.UI.Publish;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Publish.Pages.Tam
{
    [PublishPageExport("PublishWizardWP8TamBuildPage")]
    public partial class PublishWizardWP8TamBuild : WizardPage
    {
        /// <summary>
        /// The page has no logic of its own. Its content comes entirely from the XAML that
        /// InitializeComponent loads, and the attribute exports it under its key string.
        /// </summary>
        public PublishWizardWP8TamBuild()
        {        
            this.InitializeComponent();
        }
    }
}
