/*
 * Loads a mobile project's general settings from project metadata so the user can edit them, and
 * writes them back in SaveProjectProperties. These settings are the app identifier, display name,
 * bundle version, author, description and target framework version. LoadProjectProperties first
 * fills the supported framework versions and current values. It then subscribes to project
 * migration and to throttled validation of AppIdentifier and BundleVersion, handing each
 * subscription to AddEventSubscription. Changing SelectedFrameworkVersion starts an asynchronous
 * migration check that may ask the user, and rolls the selection back to the metadata version if
 * refused. Per-configuration identifiers and names are edited in dialogs on a cloned
 * ApplicationViewModel, which replaces the current one only when the dialog returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.BlackDragon.Client.Mobile.Core;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Properties;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Views;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Data;
using Telerik.Windows.Data;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    /// <summary>
    /// Exported with a non-shared creation policy, so each import gets a separate instance with its
    /// own loaded values and subscriptions.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GeneralPropertyPageViewModel : PropertyPageViewModelBase, IMobilePropertyPageViewModel
    {
        /// <summary>
        /// Backing list of selectable versions. LoadProjectProperties, RefreshSupportedPlatforms
        /// and EnsureVersionExists change it.
        /// </summary>
        private readonly RadObservableCollection<FrameworkVersion> supportedFrameworkVersions;
        /// <summary>
        /// Default collection view over the backing list. It carries the descending Version sort,
        /// so bound lists show the newest version first without reordering the list itself.
        /// </summary>
        private readonly ICollectionView frameworkVersionsCollectionView;

        private DeviceOrientationsViewModel deviceOrientationsViewModel;
        private ProjectFramework framework;
        private FrameworkVersion selectedFrameworkVersion;
        private string appIdentifier;
        private string bundleVersion;
        private string displayName;
        private string author;
        private string description;
        private ApplicationViewModel applicationViewModel;

        /// <summary>
        /// Returns the sorted view rather than the raw list, so a binding sees the sort.
        /// </summary>
        public IEnumerable SupportedFrameworkVersions
        {
            get { return this.frameworkVersionsCollectionView; }
        }

        /// <summary>
        /// Platform warnings for the selected framework version. CheckForWarnings keeps this in
        /// step by set difference, not by replacement.
        /// </summary>
        public RadObservableCollection<string> Warnings { get; private set; }

        /// <summary>
        /// Filled by the throttled AppIdentifier validation subscription, and replaced wholesale by
        /// UpdateAppIdentifierWarnings from the configuration view models.
        /// </summary>
        public RadObservableCollection<ValidationWarning> AppIdentifierWarnings { get; private set; }

        /// <summary>
        /// Filled only by the throttled BundleVersion validation subscription.
        /// </summary>
        public RadObservableCollection<ValidationWarning> BundleVersionWarnings { get; private set; }


        [Import]
        public IDialogService DialogService { get; set; }

        /// <summary>
        /// Each assignment hooks the new instance's ProjectPropertyChanged, so orientation edits
        /// also mark this page as changed.
        /// </summary>
        [Import]
        public DeviceOrientationsViewModel DeviceOrientationsViewModel
        {
            get { return this.deviceOrientationsViewModel; }
            set
            {
                this.deviceOrientationsViewModel = value;
                this.deviceOrientationsViewModel.ProjectPropertyChanged += this.OnDeviceOrientationsProjectPropertyChanged;
            }
        }

        /// <summary>
        /// Recomposable set of services. ValidateFrameworkMigrationCoreAsync uses the first one
        /// whose TargetFramework metadata equals Framework.
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        public IEnumerable<Lazy<IFrameworkMetadataService, ITargetFrameworkMetadata>> FrameworkMetadataServices { get; set; }

        /// <summary>
        /// Context to which migration notifications are marshalled and on which validation warning
        /// collections are updated.
        /// </summary>
        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        /// <summary>
        /// Set only from metadata during loading, and used to choose the framework metadata
        /// service.
        /// </summary>
        public ProjectFramework Framework
        {
            get { return this.framework; }
            private set
            {
                if (this.framework != value)
                {
                    this.framework = value;

                    this.RaisePropertyChanged("Framework");
                }
            }
        }

        public FrameworkVersion SelectedFrameworkVersion
        {
            get { return this.selectedFrameworkVersion; }
            // Null is ignored, so a binding that clears the selection keeps the current version.
            // The first assignment, when the old value is null, skips migration validation, so the
            // initial load never prompts the user. The returned task is not awaited, so the setter
            // returns before the check finishes.
            set
            {
                if (value != null
                    && this.selectedFrameworkVersion != value)
                {
                    var oldFrameworkVersion = this.selectedFrameworkVersion;
                    this.selectedFrameworkVersion = value;

                    this.RaisePropertyChanged("SelectedFrameworkVersion");

                    var skipMigrationValidation = oldFrameworkVersion == null;
                    this.ValidateFrameworkMigrationAsync(skipMigrationValidation);
                }
            }
        }

        /// <summary>
        /// Quiet period for validation. A property is validated only after it has gone one second
        /// without changing again.
        /// </summary>
        private readonly static TimeSpan propertyChangeUpdateInterval = TimeSpan.FromSeconds(1);

        [RegularExpression(@"^(\d+)(\.\d+)(\.\d+)?(\.\d+)?$", ErrorMessage = 
            "The version must consist of two, three or four numbers separated by dots.")]
        public string BundleVersion
        {
            get { return this.bundleVersion; }
            set
            {
                if (this.bundleVersion != value)
                {
                    this.bundleVersion = value;

                    this.ValidateAndRaisePropertyChanged(value);
                    this.RaiseProjectPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The pattern needs at least two characters, because the first and last classes each need
        /// one. The last character must be a letter, digit or hyphen. So "com.example" matches, but
        /// "a" and "app_" do not.
        /// </summary>
        [Required]
        [RegularExpression(@"^[a-zA-Z0-9]+[a-zA-Z0-9\._-]*[a-zA-Z0-9\-]+$",
            ErrorMessage = "Consists of one or more alphanumeric strings, separated by a dot. "
                            + "The strings must be valid uniform type identifiers (UTIs), containing "
                            + "letters, numbers, hyphens, underscores or periods.")]
        public string AppIdentifier
        {
            get { return this.appIdentifier; }
            set
            {
                if (this.appIdentifier != value)
                {
                    this.appIdentifier = value;

                    this.ValidateAndRaisePropertyChanged(value);
                    this.RaiseProjectPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Plain text value with no validation attribute. Changes only mark the project as changed,
        /// as with Author and Description.
        /// </summary>
        public string DisplayName
        {
            get { return this.displayName; }
            set
            {
                if (this.displayName != value)
                {
                    this.displayName = value;

                    this.RaiseProjectPropertyChanged();
                }
            }
        }

        public string Author
        {
            get { return this.author; }
            set
            {
                if (this.author != value)
                {
                    this.author = value;

                    this.RaiseProjectPropertyChanged();
                }
            }
        }

        public string Description
        {
            get { return this.description; }
            set
            {
                if (this.description != value)
                {
                    this.description = value;

                    this.RaiseProjectPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Read from metadata on each access. It decides whether identifiers and display names are
        /// loaded and saved per configuration or as single values.
        /// </summary>
        public bool HasCustomConfigurations
        {
            get { return this.ProjectMetadata.HasCustomConfigurations(); }
        }

        /// <summary>
        /// Replaced when a dialog is accepted. The setter raises both PropertyChanged and the
        /// project change, so bindings switch to the new instance and the page counts as modified.
        /// </summary>
        public ApplicationViewModel ApplicationViewModel
        {
            get { return this.applicationViewModel; }
            private set
            {
                if (this.applicationViewModel != value)
                {
                    this.applicationViewModel = value;

                    this.RaisePropertyChanged("ApplicationViewModel");
                    RaiseProjectPropertyChanged();
                }
            }
        }

        public ICommand OpenAppIdentifierDialogCommand { get; private set; }

        public ICommand OpenDisplayNameDialogCommand { get; private set; }


        /// <summary>
        /// Creates the collections and commands before any imports are set. Assigning
        /// ApplicationViewModel through its setter here already raises both change notifications.
        /// </summary>
        public GeneralPropertyPageViewModel()
        {
            this.supportedFrameworkVersions = new RadObservableCollection<FrameworkVersion>();
            this.frameworkVersionsCollectionView = CollectionViewSource.GetDefaultView(this.supportedFrameworkVersions);
            var sortDescription = new SortDescription("Version", ListSortDirection.Descending);
            this.frameworkVersionsCollectionView.SortDescriptions.Add(sortDescription);

            this.Warnings = new RadObservableCollection<string>();
            this.AppIdentifierWarnings = new RadObservableCollection<ValidationWarning>();
            this.BundleVersionWarnings = new RadObservableCollection<ValidationWarning>();

            this.OpenAppIdentifierDialogCommand = new DelegateCommand(() => this.OpenAppIdentifierDialog());
            this.OpenDisplayNameDialogCommand = new DelegateCommand(() => this.OpenDisplayNameDialog());

            this.ApplicationViewModel = new ApplicationViewModel();
        }

        /// <summary>
        /// Writes the top-level values first, then delegates orientation saving. With custom
        /// configurations, it then writes each configuration's identifier and display name under
        /// that configuration.
        /// </summary>
        public override void SaveProjectProperties()
        {
            this.ProjectMetadata.SetApplicationIdentifier(this.AppIdentifier);
            this.ProjectMetadata.SetDisplayName(this.DisplayName);
            this.ProjectMetadata.SetBundleVersion(this.BundleVersion);
            this.ProjectMetadata.SetAuthor(this.Author);
            this.ProjectMetadata.SetDescription(this.Description);
            this.DeviceOrientationsViewModel.SaveProjectProperties();

            if (this.HasCustomConfigurations)
            {
                foreach (var configurationViewModel in this.ApplicationViewModel.ConfigurationViewModels)
                {
                    this.ProjectMetadata.SetApplicationIdentifier(configurationViewModel.ApplicationIdentifier, configurationViewModel.Configuration);
                    this.ProjectMetadata.SetDisplayName(configurationViewModel.DisplayName, configurationViewModel.Configuration);
                }
            }
        }

        /// <summary>
        /// Order matters here. The supported versions must be present before the selection, because
        /// First throws if the metadata version is not among them. Values are assigned before the
        /// validation subscriptions exist, so the initial assignments do not start throttled
        /// validation.
        /// </summary>
        protected override void LoadProjectProperties()
        {
            var supportedVersions = this.ProjectContext.Project.GetSupportedVersions();
            this.supportedFrameworkVersions.AddRange(supportedVersions);

            this.Framework = this.ProjectMetadata.GetFramework();

            // First assignment after construction, so the setter skips migration validation. It
            // still sets TargetFrameworkVersion and refreshes Warnings.
            this.SelectedFrameworkVersion = this.supportedFrameworkVersions
                .First(frameworkVersion => frameworkVersion.Version == this.ProjectMetadata.GetFrameworkVersion());

            this.BundleVersion = this.ProjectMetadata.GetBundleVersion();
            this.Author = this.ProjectMetadata.GetAuthor();
            this.Description = this.ProjectMetadata.GetDescription();

            if (this.HasCustomConfigurations)
            {
                foreach (var configuration in this.ProjectMetadata.Configurations)
                {
                    var applicationIdentifier = this.ProjectMetadata.GetApplicationIdentifier(configuration);
                    var displayName = this.ProjectMetadata.GetDisplayName(configuration);

                    this.ApplicationViewModel.AddConfigurationViewModel(configuration, applicationIdentifier, displayName);
                    // Recomputed after each configuration is added, so the last pass sees all of
                    // them.
                    this.UpdateAppIdentifierWarnings();
                }
            }
            else
            {
                // Without custom configurations, only the single project-level identifier and name
                // are loaded.
                this.AppIdentifier = this.ProjectMetadata.GetApplicationIdentifier();
                this.DisplayName = this.ProjectMetadata.GetDisplayName();
            }

            // Each project migration reloads the version list and selection on the synchronization
            // context rather than on the thread that raised Migrated.
            var migratedSubscription = Observable.FromEventPattern<EventArgs<MigrationResult>>(
                    handler => this.ProjectContext.Project.Migrated += handler,
                    handler => this.ProjectContext.Project.Migrated -= handler)
                .ObserveOn(this.SynchronizationContext)
                .Subscribe(e =>
                {
                    this.RefreshSupportedPlatforms();
                });
            this.AddEventSubscription(migratedSubscription);

            this.SubscribePropertyChangeValidation(() => this.AppIdentifier, this.AppIdentifierWarnings,
                ValidationWarningHelper.CheckAppIdentifierPlatformCompatibility);
            this.SubscribePropertyChangeValidation(() => this.BundleVersion, this.BundleVersionWarnings, ValidationWarningHelper.CheckBundleVersionPlatformCompatibility);
        }

        /// <summary>
        /// Filters PropertyChanged down to one property, throttles it, and then reads the current
        /// value through the compiled getter rather than the event arguments. The validation
        /// function runs where Throttle delivers its result, and only the collection update is
        /// posted to the SynchronizationContext. For example, typing "1." then "1.0" within a
        /// second validates only "1.0".
        /// </summary>
        private void SubscribePropertyChangeValidation<TProperty>(
            System.Linq.Expressions.Expression<Func<TProperty>> propertyExpression,
            ICollection<ValidationWarning> validationCollection,
            Func<TProperty, IEnumerable<ValidationWarning>> validationFunc)
        {
            // Compiled once per subscription instead of once per event.
            var compiledExpression = propertyExpression.Compile();
            var validationSubscription = Observable.FromEventPattern<PropertyChangedEventHandler, PropertyChangedEventArgs>(
                    eventHandler => this.PropertyChanged += eventHandler, eventHandler => this.PropertyChanged -= eventHandler)
                .Where(eventPattern => eventPattern.EventArgs.IsPropertyChanged(propertyExpression))
                .Throttle(propertyChangeUpdateInterval)
                .Subscribe(eventPattern =>
                {
                    var value = compiledExpression();
                    var validationWarnings = validationFunc(value);
                    // The collection is cleared and refilled in one posted callback, so the UI
                    // never sees old and new warnings mixed.
                    this.SynchronizationContext.Post(() =>
                    {
                        validationCollection.Clear();
                        validationCollection.AddRange(validationWarnings);
                    });
                });
            this.AddEventSubscription(validationSubscription);
        }

        /// <summary>
        /// Captures the version before awaiting, so a later selection change cannot alter what this
        /// call applies.
        /// </summary>
        private async Task ValidateFrameworkMigrationAsync(bool skipMigrationValidation)
        {
            var frameworkVersion = this.SelectedFrameworkVersion.Version;

            var shouldUpdateVersion = skipMigrationValidation || await this.ValidateFrameworkMigrationCoreAsync(frameworkVersion);

            if (shouldUpdateVersion)
            {
                this.ProjectContext.TargetFrameworkVersion = frameworkVersion;

                this.CheckForWarnings();
                // Keeps the chosen version in the backing list even if the last refresh left it
                // out.
                this.EnsureVersionExists(this.SelectedFrameworkVersion.Version);

                this.RaiseProjectPropertyChanged();
            }
            else
            {
                // On refusal, the version is restored from metadata through the backing field.
                // This bypasses the setter, so no new validation starts, and then PropertyChanged
                // makes the bound selector show the restored value.
                var version = this.ProjectMetadata.GetFrameworkVersion();
                this.selectedFrameworkVersion = version.ToFrameworkVersion();
                this.RaisePropertyChanged(() => this.SelectedFrameworkVersion);
            }
        }

        /// <summary>
        /// Runs after a migration. It replaces the whole version list and reads the selection from
        /// metadata through the backing field, so no migration prompt is shown for the reloaded
        /// version.
        /// </summary>
        private void RefreshSupportedPlatforms()
        {
            var supportedVersions = this.ProjectContext.Project.GetSupportedVersions();
            this.supportedFrameworkVersions.Clear();
            this.supportedFrameworkVersions.AddRange(supportedVersions);

            this.selectedFrameworkVersion = this.ProjectMetadata.GetFrameworkVersion().ToFrameworkVersion();
            this.RaisePropertyChanged(() => this.SelectedFrameworkVersion);

            this.CheckForWarnings();
        }

        private void OnDeviceOrientationsProjectPropertyChanged(object sender, EventArgs e)
        {
            this.RaiseProjectPropertyChanged();
        }

        /// <summary>
        /// Updates Warnings by set difference. For a current {A, B} and a new {B, C}, it removes A,
        /// adds C and leaves B in place. ToList materialises the obsolete items before anything is
        /// removed.
        /// </summary>
        private void CheckForWarnings()
        {
            var warnings = this.ProjectContext.Project.GetWarnings(this.SelectedFrameworkVersion.Version);

            var obsoleteWarnings = this.Warnings.Except(warnings).ToList();
            this.Warnings.RemoveRange(obsoleteWarnings);

            var newWarnings = warnings.Except(this.Warnings);
            this.Warnings.AddRange(newWarnings);
        }

        /// <summary>
        /// Returns true when no service matches the framework or the service reports Success. Any
        /// other result is shown to the user, and the return value is whether the user accepted.
        /// </summary>
        private async Task<bool> ValidateFrameworkMigrationCoreAsync(Version frameworkVersion)
        {
            var frameworkMetadataService = this.FrameworkMetadataServices.FirstOrDefault(service => service.Metadata.TargetFramework == this.Framework);
            if (frameworkMetadataService != null)
            {
                var validationResult = await frameworkMetadataService.Value.ValidateFrameworkMigrationAsync(this.ProjectContext, frameworkVersion);

                if (validationResult.Type != ValidationResultType.Success)
                {
                    var messageResult = await this.MessageDisplayService.ShowMessage(validationResult, Resources.MigratingProject);
                    var isMessageAccepted = this.MessageDisplayService.IsMessageAccepted(messageResult, validationResult);

                    return isMessageAccepted;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares by Version, so a FrameworkVersion already present for that number is not added
        /// twice.
        /// </summary>
        private void EnsureVersionExists(Version version)
        {
            if (!this.supportedFrameworkVersions.Any(frameworkVersion => frameworkVersion.Version == version))
            {
                this.supportedFrameworkVersions.Add(version.ToFrameworkVersion());
            }
        }

        /// <summary>
        /// Replaces the collection with the warnings gathered from the configuration view models.
        /// </summary>
        private void UpdateAppIdentifierWarnings()
        {
            var warnings = this.ApplicationViewModel.GetAppIdentifierWarnings();

            this.AppIdentifierWarnings.Clear();
            this.AppIdentifierWarnings.AddRange(warnings);
        }

        private void OpenAppIdentifierDialog()
        {
            // Warnings are recomputed only when the dialog was accepted, because a cancelled
            // dialog leaves ApplicationViewModel unchanged.
            var identifierModified = this.ShowApplicationModelDialog<IApplicationIdentifierDialog>();
            if (identifierModified)
            {
                this.UpdateAppIdentifierWarnings();
            }
        }

        private void OpenDisplayNameDialog()
        {
            this.ShowApplicationModelDialog<IDisplayNameDialog>();
        }

        /// <summary>
        /// The dialog edits a clone, so cancelling discards its changes. GetValueOrDefault turns a
        /// null dialog result into false. Only true swaps the clone in through the setter, which
        /// raises the change notifications.
        /// </summary>
        private bool ShowApplicationModelDialog<TDialog>() where TDialog : IDialog
        {
            var copyApplicationViewModel = (ApplicationViewModel)this.ApplicationViewModel.Clone();
            var dialogResult = this.DialogService.ShowDialog<TDialog>(dialog =>
            {
                dialog.DataContext = copyApplicationViewModel;
            })
            .GetValueOrDefault();

            if (dialogResult)
            {
                this.ApplicationViewModel = copyApplicationViewModel;
            }

            return dialogResult;
        }
    }
}
