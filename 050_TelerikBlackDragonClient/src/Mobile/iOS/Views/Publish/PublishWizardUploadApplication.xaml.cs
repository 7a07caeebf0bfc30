/*
 * Wizard page for uploading an application, registered through PublishPageExport with its view
 * model injected into the DataContext. When the wizard navigates to it, the navigation data is
 * passed to the view model so it can prepare the upload.
 */
namespace Telerik.BlackDragon.Client.Mobile.iOS.Views.Publish
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.Publish;
    using Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.Publish;
    using Telerik.BlackDragon.Client.UI.Wizard;

    /// <summary>
    /// Interaction logic for PublishWizardUploadApplication.xaml
    /// </summary>
    [PublishPageExport("PublishWizardUploadApplicationPage")]
    public partial class PublishWizardUploadApplication : WizardPage
    {
        public PublishWizardUploadApplication()
        {
            this.InitializeComponent();
        }

        [Import]
        public PublishUploadApplicationViewModel ViewModel
        {
            get { return (PublishUploadApplicationViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }

        public override void OnNavigating(object data)
        {
            // The navigation data must be an ApplicationUploadData; any other type makes this cast
            // throw before the view model is touched.
            var applicationUploadData = (ApplicationUploadData)data;
            // This reads the same DataContext that the ViewModel property wraps.
            var publishUploadApplicationViewModel = (PublishUploadApplicationViewModel)this.DataContext;
            publishUploadApplicationViewModel.SetApplicationReadyForUpload(applicationUploadData);
        }
    }
}
