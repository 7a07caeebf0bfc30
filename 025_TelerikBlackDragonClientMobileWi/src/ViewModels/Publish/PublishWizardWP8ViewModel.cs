using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels.Publish
{
    /// <summary>
    /// The Windows Phone Store build page: builds the project for Windows Phone and moves on to the
    /// page that saves the package for the Windows Dev Center.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class PublishWizardWP8ViewModel : PublishViewModelBase
    {
        protected override DevicePlatform Platform
        {
            get { return DevicePlatform.WP8; }
        }

        protected override string NextPageIdentifier
        {
            get { return WizardPagesConstants.PublishWizardWindowsDownloadPage; }
        }

        protected override bool CanBuild()
        {
            return !this.IsBusy;
        }
    }
}
