namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Common.Data.MobileService;
    using Telerik.Ice.Client.Configuration;

    /// <summary>
    /// Represents the generic view model for the Build page containing common build options and installation instructions of a specific application platform.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class WindowsPhoneBuildPageViewModel : BuildPageViewModelBase, IPartImportsSatisfiedNotification
    {
        private const string WP8CompanyHubAppKey = "WP8CompanyHubApp";
        
        /// <summary>
        /// Gets or sets the configuration service that provides information about Cordova-related settings of the application.
        /// </summary>
        [Import]
        public IConfigurationService ConfigurationService { get; set; }

        /// <summary>
        /// Gets the link to which the QR code will point when a package is built.
        /// </summary>
        public string AETLink { get; private set; }

        /// <summary>
        /// Gets the target platform of the build web page.
        /// </summary>
        protected override DevicePlatform Platform
        {
            get
            {
                return DevicePlatform.WP8;
            }
        }

        /// <summary>
        /// Gets the file type used to create an AET package.
        /// </summary>
        protected override FileTypeFilter PackageFileType
        {
            get
            {
                return this.xapFileTypeFilter;
            }
        }
        
        private const string AETRelativeUri = "/install/WinPhoneAet";

        /// <summary>
        /// MEF sets imports before calling this, so ConfigurationService is available here but not
        /// in the constructor.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.AETLink = ConfigurationService.GeneralSection.ServerAddress + AETRelativeUri;
        }

        protected override void OnNavigating(object data)
        {
            base.OnNavigating(data);
            // This is set after the base navigation on every visit, so the request always carries
            // the flag before the QR build starts.
            this.BuildRequestData.Properties[WP8CompanyHubAppKey] = bool.TrueString;
            // Called without await, so navigation completes before the build finishes.
            this.BuildAndSetQRCodeAsync();
        }
    }
}
