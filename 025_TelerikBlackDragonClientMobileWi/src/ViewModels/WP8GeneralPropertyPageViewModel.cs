/*
 * Backs the Windows Phone 8 general settings page. It loads tile title, product and publisher
 * GUIDs, publisher names and package identity from the project metadata into bindable properties,
 * and writes them back in SaveProjectProperties. Each setter raises a change notification and a
 * project-changed event only when the value actually differs. LoadProjectProperties also fills the
 * SDK version list and refills it whenever the project's target framework version changes.
 * Choosing an SDK version pushes it to the project context at once, while the other values reach
 * the metadata only on save.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Reactive.Linq;
using Telerik.BlackDragon.Client.Mobile.WindowsPhone.Extensions;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Common.Data;
using Version = System.Version;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels
{
    /// <summary>
    /// A non-shared creation policy gives each importer its own instance, so page state is not
    /// shared between imports.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class WP8GeneralPropertyPageViewModel : PropertyPageViewModelBase, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Allows 3 to 50 characters drawn from letters, digits, period and dash; for example,
        /// "My.App-1" matches, but "ab" (too short) and "my app" (space) do not.
        /// </summary>
        public const string PackageIdentityValidationRegex = "^[a-zA-Z0-9.-]{3,50}$";
        public const string PackageIdentityValidationError = "A string between 3 and 50 characters in length that consists of alpha-numeric, period, and dash characters.";

        /// <summary>
        /// Kept as one instance for the object's whole life; UpdateSupportedSdkVersions clears and
        /// refills it in place, so views bound to SdkVersions see the changes.
        /// </summary>
        private readonly ICollection<SdkVersion> sdkVersions;
        private SdkVersion selectedSdkVersion;
        private string tileTitle;
        private string productID;
        private string publisherID;
        private string publisher;
        private string wp8PackageIdentityName;
        private string wp8WindowsPublisherName;

        public string TileTitle
        {
            get
            {
                return this.tileTitle;
            }
            set
            {
                if (this.tileTitle != value)
                {
                    this.tileTitle = value;
                    this.RaisePropertyChanged("TileTitle");
                    this.RaiseProjectPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Unlike TileTitle and Publisher, which only raise notifications, this setter hands the
        /// new value and property name to ValidateAndRaisePropertyChanged.
        /// </summary>
        [GuidDataType(ErrorMessage = "Product ID must be a valid Guid")]
        public string ProductID
        {
            get
            {
                return this.productID;
            }
            set
            {
                if (this.productID != value)
                {
                    this.productID = value;
                    this.ValidateAndRaisePropertyChanged(this.ProductID, "ProductID");
                    this.RaiseProjectPropertyChanged();
                }
            }
        }

        [GuidDataType(ErrorMessage = "Publisher ID must be a valid Guid")]
        public string PublisherID
        {
            get
            {
                return this.publisherID;
            }
            set
            {
                if (this.publisherID != value)
                {
                    this.publisherID = value;
                    this.ValidateAndRaisePropertyChanged(this.PublisherID, "PublisherID");
                    this.RaiseProjectPropertyChanged();
                }
            }
        }

        public string Publisher
        {
            get
            {
                return this.publisher;
            }
            set
            {
                if (this.publisher != value)
                {
                    this.publisher = value;
                    this.RaisePropertyChanged("Publisher");
                    this.RaiseProjectPropertyChanged();
                }
            }
        }

        /// <remarks>WP 8.0-8.1 specific.</remarks>
        [RegularExpression(PackageIdentityValidationRegex, ErrorMessage = PackageIdentityValidationError)]
        [Required(AllowEmptyStrings = false)]
        public string WP8PackageIdentityName
        {
            get
            {
                return this.wp8PackageIdentityName;
            }
            set
            {
                if (this.wp8PackageIdentityName != value)
                {
                    this.wp8PackageIdentityName = value;
                    // Uses the lambda overload of ValidateAndRaisePropertyChanged, which names the
                    // property by expression rather than by string.
                    this.ValidateAndRaisePropertyChanged(() => this.WP8PackageIdentityName, value);
                    this.RaiseProjectPropertyChanged();
                }
            }
        }

        /// <remarks>WP 8.0-8.1 specific.</remarks>
        [Required(AllowEmptyStrings = false)]
        public string WP8WindowsPublisherName
        {
            get
            {
                return this.wp8WindowsPublisherName;
            }
            set
            {
                if (this.wp8WindowsPublisherName != value)
                {
                    this.wp8WindowsPublisherName = value;
                    this.ValidateAndRaisePropertyChanged(() => this.WP8WindowsPublisherName, value);
                    this.RaiseProjectPropertyChanged();
                }
            }
        }

        public IEnumerable<SdkVersion> SdkVersions
        {
            get
            {
                return this.sdkVersions;
            }
        }

        public SdkVersion SelectedSdkVersion
        {
            get
            {
                return this.selectedSdkVersion;
            }
            set
            {
                // Object.Equals copes with null on either side, so clearing the selection with
                // null is compared without throwing.
                if (!Object.Equals(this.selectedSdkVersion, value))
                {
                    this.selectedSdkVersion = value;

                    // Pushes the choice to the project context before any notification is raised,
                    // so handlers already see the new target SDK applied.
                    this.UpdateTargetSdkVersion();

                    this.RaiseProjectPropertyChanged();
                    this.RaisePropertyChanged("SelectedSdkVersion");
                }
            }
        }

        public WP8GeneralPropertyPageViewModel()
        {
            this.sdkVersions = new ObservableCollection<SdkVersion>();
        }

        public override void SaveProjectProperties()
        {
            this.ProjectMetadata.SetTileTitle(this.tileTitle);
            // Guid.Parse throws if ProductID or PublisherID is not GUID text, so saving fails here
            // instead of storing it. SelectedSdkVersion must be set, since its Version is read
            // directly.
            this.ProjectMetadata.SetProductID(Guid.Parse(this.productID));
            this.ProjectMetadata.SetPublisherID(Guid.Parse(this.publisherID));
            this.ProjectMetadata.SetPublisher(this.publisher);
            this.ProjectMetadata.SetSdkVersion(this.SelectedSdkVersion.Version);
            this.ProjectMetadata.SetWP8WindowsPublisherName(wp8WindowsPublisherName);
            this.ProjectMetadata.SetWP8PackageIdentityName(wp8PackageIdentityName);
        }

        protected override void LoadProjectProperties()
        {
            // Assigning through the properties rather than the fields runs each setter, so loaded
            // values raise notifications, and the validated ones are checked.
            this.TileTitle = this.ProjectMetadata.GetTileTitle();
            // Format "D" gives the hyphenated form xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx, which
            // Guid.Parse in SaveProjectProperties reads back.
            this.ProductID = this.ProjectMetadata.GetProductID().ToString("D");
            this.PublisherID = this.ProjectMetadata.GetPublisherID().ToString("D");
            this.Publisher = this.ProjectMetadata.GetPublisher();
            this.WP8WindowsPublisherName = this.ProjectMetadata.GetWP8WindowsPublisherName();
            this.WP8PackageIdentityName = this.ProjectMetadata.GetWP8PackageIdentityName();

            // Runs once now, so the list and a selection exist before any framework change
            // arrives.
            this.UpdateSupportedSdkVersions();

            // Wraps the TargetFrameworkVersionChanged event in an observable: subscribing attaches
            // the handler and disposing the subscription detaches it. The subscription is then
            // handed to AddEventSubscription.
            var subscription = Observable.FromEventPattern(
                eventHandler => this.ProjectContext.TargetFrameworkVersionChanged += eventHandler,
                eventHandler => this.ProjectContext.TargetFrameworkVersionChanged -= eventHandler)
                                         .Subscribe(eventPattern => this.UpdateSupportedSdkVersions());

            this.AddEventSubscription(subscription);
        }

        private void UpdateTargetSdkVersion()
        {
            // The selection is null before any SDK is chosen; nothing is pushed then.
            if (this.SelectedSdkVersion != null)
            {
                this.ProjectContext.SetTargetSdkVersion(DevicePlatform.WP8, this.SelectedSdkVersion.Version);
            }
        }

        private void UpdateSupportedSdkVersions()
        {
            // The current choice is captured before the list is cleared, so it survives a refill
            // while it is still compatible.
            var previousSelection = this.SelectedSdkVersion;
            var frameworkVersion = this.ProjectContext.TargetFrameworkVersion;

            var supportedSdkVersions = this.ProjectContext.Project.GetSupportedSdkVersions(DevicePlatform.WP8, frameworkVersion);

            this.sdkVersions.Clear();
            this.sdkVersions.AddRange(supportedSdkVersions);

            // On first load nothing is selected yet, so the SDK version saved in the metadata is
            // mapped to the matching platform SDK version.
            if (previousSelection == null)
            {
                var sdkVerison = this.ProjectMetadata.GetSdkVersion();
                previousSelection = this.ProjectContext.Project.GetPlatformSdkVersion(DevicePlatform.WP8, sdkVerison);
            }

            // A selection needing a newer framework than the current target is swapped for the SDK
            // version the project reports as supported. For example, one requiring framework 3.0
            // while the target is 2.0 is replaced.
            if (previousSelection.RequiredFrameworkVersion > frameworkVersion)
            {
                previousSelection = this.ProjectContext.Project.GetSupportedSdkVersion(DevicePlatform.WP8, frameworkVersion);
            }

            // Assigning through the property updates the project context and raises notifications
            // only if the result differs from the current selection.
            this.SelectedSdkVersion = previousSelection;
        }
    }
}
