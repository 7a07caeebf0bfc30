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
