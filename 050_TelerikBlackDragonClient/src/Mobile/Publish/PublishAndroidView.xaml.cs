/*
 * Wizard page for the Android build step of publishing, registered under its page key through
 * PublishPageExport; composition supplies a PublishGooglePlayViewModel, which becomes the
 * DataContext for the XAML bindings.
 */
namespace Telerik.BlackDragon.Client.Mobile.Publish
{
    using Telerik.BlackDragon.Client.Mobile.Android.ViewModels;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.Publish;
    using Telerik.BlackDragon.Client.UI.Wizard;

    /// <summary>
    /// Interaction logic for PublishWizardAndroid.xaml
    /// </summary>
    [PublishPageExport("PublishWizardGooglePlayBuildPage")]
    public partial class PublishWizardAndroid : WizardPage
    {
        public PublishWizardAndroid()
        {
            this.InitializeComponent();
        }

        [Import]
        public PublishGooglePlayViewModel ViewModel
        {
            // The getter casts the DataContext, so any non-null value of another type makes it
            // throw.
            get { return (PublishGooglePlayViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
