using Telerik.BlackDragon.Client.Mobile.Compression;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Publish;
using Telerik.BlackDragon.Client.Mobile.Publishers;
using Telerik.BlackDragon.Client.Mobile.Publishers.WP8;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.SigningAssets;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels.Signing;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Mobile.ServiceClient.MobileService;
using Telerik.BlackDragon.Mobile.UI.Actions;
using Telerik.BlackDragon.Mobile.UI.Mobile.APK;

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
