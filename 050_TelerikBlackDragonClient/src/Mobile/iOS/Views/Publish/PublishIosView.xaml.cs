/*
 * Wizard page for the iOS build step of publishing, registered under its page key through
 * PublishPageExport; composition supplies a PublishAppStoreViewModel, which is kept as the
 * DataContext for the XAML bindings.
 */
namespace Telerik.BlackDragon.Client.Mobile.iOS.Views.Publish
{
    using Telerik.BlackDragon.Client.Mobile.Publish.ViewModels;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.Publish;
    using Telerik.BlackDragon.Client.UI.Wizard;

    /// <summary>
    /// Interaction logic for PublishWizardAppStoreBuild.xaml
    /// </summary>
    [PublishPageExport("PublishWizardAppStoreBuildPage")]
    public partial class PublishWizardAppStoreBuild : WizardPage
    {
        public PublishWizardAppStoreBuild()
        {
            this.InitializeComponent();
        }

        [Import]
        public PublishAppStoreViewModel ViewModel
        {
            // The getter casts the DataContext, so any non-null value of another type makes it
            // throw.
            get { return (PublishAppStoreViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
