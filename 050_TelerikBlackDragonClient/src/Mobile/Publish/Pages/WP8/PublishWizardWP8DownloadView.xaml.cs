/*
 * A download page for the publish wizard, exported under a key string. MEF supplies its view
 * model, which is kept as the page's DataContext.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Publish;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels.Publish;
using Telerik.BlackDragon.Client.UI.Wizard;

namespace Telerik.BlackDragon.Client.Mobile.Publish.Pages.WP8
{
    [PublishPageExport("PublishWizardWindowsDownloadPage")]
    public partial class PublishWizardWP8DownloadView : WizardPage
    {
        public PublishWizardWP8DownloadView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The getter only casts DataContext, so it returns null until MEF sets the import.
        /// </summary>
        [Import]
        public PublishWP8DownloadViewModel ViewModel
        {
            get { return (PublishWP8DownloadViewModel)this.DataContext; }
            set { this.DataContext = value; }
        }
    }
}
