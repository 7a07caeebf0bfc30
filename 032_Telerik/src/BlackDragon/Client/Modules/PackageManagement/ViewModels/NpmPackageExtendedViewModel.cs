/*
 * Wraps one npm package as a bindable item, seeded either from a search entry or from a bare name
 * and version, and marks it installed when the package.json dependencies list that name. Extra
 * details load lazily. Reading VersionTags or changing Version fetches registry info until a fetch
 * succeeds, and reading NumberOfDownloads starts a downloads lookup; each raises change
 * notifications as results arrive. Registry lookups go through GetPackageInfo, which logs failures
 * and yields null, so missing data just leaves fields unset. Items compare equal by name alone.
 */
namespace Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Logging;
    using Mobile.Core.UI.ViewModels;
    using Services;
    using UI.ViewModels;
    using Common.Data.NpmService;
    using Common.Extensions;
    using Common.PackageManagement;
    using SemVersion = SemanticVersioning.Version;

    public class NpmPackageExtendedViewModel : ViewModelBase, IEquatable<NpmPackageExtendedViewModel> {
        private readonly NpmSearchPackageEntry npmSearchPackageEntry;
        private readonly INpmRegistryService npmRegistryService;
        private readonly INpmDownloadsService npmDownloadsService;
        private readonly ILogger logger;
        private readonly IPackageJsonModel packageJson;

        /// <summary>
        /// Null until a registry lookup returns a package; it then caches that result so no further
        /// lookups run, and holds the per-version data read by SetVersionToPackageFromRegistry.
        /// </summary>
        private NpmPackageViewModel packageFromRegistry;
        /// <summary>
        /// Null means the download count was never fetched, and the getter treats that as the cue
        /// to start fetching it.
        /// </summary>
        private int? numberOfDownloads;
        private bool isInstalled;
        private string version;
        private string installedVersion;
        private string description;
        private string homePage;
        private string name;
        private string license;
        private string author;
        private DateTime lastUpdate;
        private IEnumerable<string> keywords;
        private float rating;
        private IEnumerable<string> versionTags;
        /// <summary>
        /// Wrapped in Lazy so the definitions lookup runs at most once per instance, and every
        /// caller shares the same task, even one whose result is null.
        /// </summary>
        private readonly Lazy<Task<NpmPackage>> getTypeScriptDefinitionsLazyTask;

        public string Name {
            get {
                return this.name;
            }

            set {
                if (!string.Equals(this.name, value, StringComparison.Ordinal)) {
                    this.name = value;
                    this.RaisePropertyChanged(() => this.Name);
                }
            }
        }

        public string License {
            get { return this.license; }
            set {
                if (this.license != value) {
                    this.license = value;
                    this.RaisePropertyChanged(() => this.License);
                }
            }
        }

        public string Description {
            get {
                return this.description;
            }
            set {
                if (!string.Equals(this.description, value, StringComparison.Ordinal)) {
                    this.description = value;
                    this.RaisePropertyChanged(() => this.Description);
                }
            }
        }

        public string Author {
            get { return this.author; }
            set {
                if (this.author != value) {
                    this.author = value;
                    this.RaisePropertyChanged(() => this.Author);
                }
            }
        }

        public DateTime LastUpdate {
            get { return this.lastUpdate; }
            set {
                if (this.lastUpdate != value) {
                    this.lastUpdate = value;
                    this.RaisePropertyChanged(() => this.LastUpdate);
                }
            }
        }

        public string HomePage {
            get { return this.homePage; }
            set {
                if (!string.Equals(this.homePage, value, StringComparison.Ordinal)) {
                    this.homePage = value;
                    this.RaisePropertyChanged(() => this.HomePage);
                }
            }
        }

        public string Version {
            get {
                return this.version;
            }
            set {
                if (this.version != value) {
                    this.version = value;
                    this.RaisePropertyChanged(() => this.Version);
                    // CanChangeVersion depends on Version, so listeners must be told it may have
                    // changed too.
                    this.RaisePropertyChanged(() => this.CanChangeVersion);

                    // Each version change also refreshes Description and HomePage from registry
                    // data; this is not awaited, so those properties change later.
                    this.SetVersionToPackageFromRegistry(this.Version);
                }
            }
        }

        public string InstalledVersion {
            get { return this.installedVersion; }
            set {
                if (this.installedVersion != value) {
                    this.installedVersion = value;
                    this.RaisePropertyChanged(() => this.InstalledVersion);
                    this.RaisePropertyChanged(() => this.CanChangeVersion);
                }
            }
        }

        public IEnumerable<string> Keywords {
            get { return this.keywords; }
            set {
                if (this.keywords != value) {
                    this.keywords = value;
                    this.RaisePropertyChanged(() => this.Keywords);
                }
            }
        }

        public float Rating {
            get { return this.rating; }
            set {
                if (this.rating != value) {
                    this.rating = value;
                    this.RaisePropertyChanged(() => this.Rating);
                }
            }
        }

        public IEnumerable<string> VersionTags {
            get {
                // Starts the registry lookup without awaiting it, so the first read returns the
                // empty array set in the constructor, and the real list arrives through the
                // VersionTags change notification.
                this.InitializePackageFromRegistry();
                return this.versionTags;
            }

            set {
                if (this.versionTags != value) {
                    this.versionTags = value;
                    this.RaisePropertyChanged(() => this.VersionTags);
                }
            }
        }

        public bool CanChangeVersion {
            // True only for an installed package whose selected version differs from the one in
            // package.json. For example, installed "1.2.0" with Version "1.3.0" gives true, while
            // equal strings or an uninstalled package give false.
            get { return this.IsInstalled && !string.Equals(this.InstalledVersion, this.Version, StringComparison.Ordinal); }
        }

        public int NumberOfDownloads {
            get {
                if (!this.numberOfDownloads.HasValue) {
                    // The fetch is not awaited, so 0 shows until it finishes and the setter raises
                    // a change. Reads made before then start another fetch, since the field is
                    // still null.
                    this.InitializeNumberOfDownloadsAsync();
                    return 0;
                }

                return this.numberOfDownloads.Value;
            }

            private set {
                this.numberOfDownloads = value;
                this.RaisePropertyChanged(() => this.NumberOfDownloads);
            }
        }

        public bool IsInstalled {
            get {
                return this.isInstalled;
            }

            set {
                if (this.isInstalled != value) {
                    this.isInstalled = value;
                    this.RaisePropertyChanged(() => this.IsInstalled);
                    this.RaisePropertyChanged(() => this.CanChangeVersion);
                }

                // Runs on every set, even without a change, so setting true again copies the
                // current Version into InstalledVersion. For example, Version "2.0.0" with
                // InstalledVersion "1.0.0" becomes "2.0.0", and CanChangeVersion turns false;
                // setting false clears it.
                this.InstalledVersion = this.isInstalled ? this.Version : null;
            }
        }

        public NpmPackageExtendedViewModel(NpmSearchPackageEntry npmSearchPackageEntry, IPackageJsonModel packageJson, INpmRegistryService npmRegistryService, INpmDownloadsService npmDownloadsService, ILogger logger)
            : this(null, null, npmSearchPackageEntry, packageJson, npmRegistryService, npmDownloadsService, logger) {
        }

        public NpmPackageExtendedViewModel(string name, string version, NpmSearchPackageEntry npmSearchPackageEntry, IPackageJsonModel packageJson, 
            INpmRegistryService npmRegistryService, INpmDownloadsService npmDownloadsService, ILogger logger) {
            this.npmSearchPackageEntry = npmSearchPackageEntry;
            this.packageJson = packageJson;
            this.npmRegistryService = npmRegistryService;
            this.npmDownloadsService = npmDownloadsService;
            this.logger = logger;

            // Fields are assigned directly rather than through the setters, so no notifications
            // fire and no registry lookup starts during construction.
            if (this.npmSearchPackageEntry == null) {
                this.name = name;
                this.version = version;
            } else {
                this.name = this.npmSearchPackageEntry.Name;
                this.version = this.npmSearchPackageEntry.Version;
                this.rating = this.npmSearchPackageEntry.Rating;
                this.author = this.npmSearchPackageEntry.Author;
                this.lastUpdate = this.npmSearchPackageEntry.Modified;
            }

            // TryGetValue leaves installedVersion null when package.json does not list the name,
            // which the next line reads as not installed.
            this.packageJson.Contents.Dependencies.TryGetValue(this.Name, out this.installedVersion);
            this.isInstalled = this.installedVersion != null;

            // Starts with an empty list so bindings have a non-null value before registry data
            // arrives.
            this.VersionTags = new string[0];

            this.getTypeScriptDefinitionsLazyTask = new Lazy<Task<NpmPackage>>(this.GetTypeScriptDefinitionsCoreAsync);
        }

        /// <summary>
        /// Hashes only the name, matching Equals, which compares names ordinally; a null name
        /// hashes to 0.
        /// </summary>
        public override int GetHashCode() {
            if (this.name != null) {
                return this.name.GetHashCode();
            }
            return 0;
        }

        /// <summary>
        /// Two items with the same name are equal whatever their versions or install state.
        /// </summary>
        public bool Equals(NpmPackageExtendedViewModel other) {
            if (other == null) {
                return false;
            }

            if (string.Equals(this.Name, other.Name, StringComparison.Ordinal)) {
                return true;
            }

            return false;
        }

        public override bool Equals(object obj) {
            return this.Equals(obj as NpmPackageExtendedViewModel);
        }

        public Task<NpmPackage> GetTypeScriptDefinitionsAsync() {
            return this.getTypeScriptDefinitionsLazyTask.Value;
        }

        private async Task InitializePackageFromRegistry() {
            // Only a successful earlier lookup prevents a new one; calls that overlap before the
            // first completes each query the registry.
            if (this.packageFromRegistry != null) {
                return;
            }

            var packageInfoFromRegistry = await GetPackageInfo(this.Name);
            // A failed lookup leaves packageFromRegistry null, so the next call tries again.
            if (packageInfoFromRegistry == null) {
                return;
            }

            this.packageFromRegistry = new NpmPackageViewModel(packageInfoFromRegistry, this.Name, this.Version, null);
            // When the registry lists no versions, the list falls back to the current Version
            // alone; for example, Version "1.0.0" yields just "1.0.0".
            this.VersionTags = this.packageFromRegistry.Versions.DefaultIfEmpty(this.Version);
            
            this.Description = packageInfoFromRegistry.Description;
            this.HomePage = packageInfoFromRegistry.HomePage;
            this.License = packageInfoFromRegistry.License;
            this.Keywords = packageInfoFromRegistry.Keywords;
        }

        /// <summary>
        /// Declared async void, so callers such as the Version setter cannot await it, and its
        /// completion only shows through property notifications.
        /// </summary>
        private async void SetVersionToPackageFromRegistry(string version) {
            await this.InitializePackageFromRegistry();
            if (this.packageFromRegistry == null) {
                return;
            }

            // The version is pushed in first, and Description and Url are then read back from the
            // registry view model, so they come from its state after that change.
            this.packageFromRegistry.Version = version;
            this.Description = this.packageFromRegistry.Description;
            this.HomePage = this.packageFromRegistry.Url;
        }

        private async Task InitializeNumberOfDownloadsAsync() {
            try {
                var downloads = await this.npmDownloadsService.GetNumberOfDownloads(this.Name);
                this.NumberOfDownloads = downloads;
            } catch (Exception ex) {
                this.logger.LogSilently(ex);
                // Storing 0 on failure gives the field a value, so the getter stops starting new
                // fetches for this instance.
                this.NumberOfDownloads = 0;
            }
        }

        private Task<NpmPackage> GetTypeScriptDefinitionsCoreAsync() {
            // The lookup name is built by the helper from "types" and this package's name, rather
            // than using the package's own name.
            var name = NpmScopedModulesHelper.ConstructNpmSearchableModuleName("types", this.Name);

            return this.GetPackageInfo(name);
        }

        private async Task<NpmPackage> GetPackageInfo(string name) {
            try {
                // Any exception from the registry service is logged and turned into null, so
                // callers see failure as a null result instead of an exception.
                var result = await this.npmRegistryService.GetPackageInfo(name);
                return result;
            }
            catch (Exception ex) {
                this.logger.LogSilently(ex);
                return null;
            }
        }
    }
}
