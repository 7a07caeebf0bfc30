using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Common.Data.TamService;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels.Publish
{
    /// <summary>
    /// AppManager variant of the Windows Phone publish build: after the build, the package is
    /// published to AppManager with the settings of the advanced configuration page.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PublishWP8TamViewModel : PublishWizardWP8ViewModel, INavigationViewModel
    {
        private PublishSettings publishSettings;

        [Import]
        public ITamPublisher TamPublisher { get; set; }

        protected override string NextPageIdentifier
        {
            get { return WizardPagesConstants.PublishWizardTamDownload; }
        }

        /// <summary>
        /// Settings arrive as navigation data from the advanced configuration page; any other data
        /// leaves them null.
        /// </summary>
        public void OnNavigating(object data)
        {
            this.publishSettings = data as PublishSettings;
        }

        protected override Task<PublishActionSummary> ExecutePostBuildActionAsync(BuildSummary buildSummary)
        {
            var package = buildSummary.GetBuiltPackage(this.Platform);
            return this.TamPublisher.PublishAsync(package, this.publishSettings, this.SetBusyIndication);
        }
    }
}
