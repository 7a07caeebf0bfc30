/*
 * Wizard page for a publish step, registered under a page key through PublishPageExport; its view
 * model arrives by composition and is stored as the DataContext so the XAML bindings resolve
 * against it.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.Views.Publish
{
    using Telerik.BlackDragon.Client.Mobile.Android.ViewModels.Publish;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.Publish;
    using Telerik.BlackDragon.Client.UI.Wizard;

    /// <summary>
    /// Interaction logic for PublishAndroidDownloadView.xaml
    /// </summary>
    [PublishPageExport("PublishWizardGooglePlayDownloadPage")]
    public partial class PublishAndroidDownloadView : WizardPage
    {
        public PublishAndroidDownloadView()
        {
            this.InitializeComponent();
        }

        [Import]
        public PublishAndroidDownloadViewModel ViewModel
        {
            // The getter casts the DataContext, so any non-null value of another type makes it
            // throw.
            get { return (PublishAndroidDownloadViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
