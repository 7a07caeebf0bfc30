namespace Telerik.BlackDragon.Client.Mobile.iOS.Views.Publish
{
    using Telerik.BlackDragon.Client.Mobile.Core.UI.Publish;
    using Telerik.BlackDragon.Client.UI.Wizard;

    /// <summary>
    /// Interaction logic for PublishAppStoreDownloadView.xaml
    /// </summary>
    [PublishPageExport("PublishWizardAppStoreDownloadPage")]
    public partial class PublishAppStoreDownloadView : WizardPage
    {
        /// <summary>
        /// This page is exported to the publish wizard under the key in its attribute.
        /// </summary>
        public PublishAppStoreDownloadView()
        {
            this.InitializeComponent();
        }
    }
}
