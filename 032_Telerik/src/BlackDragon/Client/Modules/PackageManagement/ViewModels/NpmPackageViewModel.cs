/*
 * Wraps an npm package's registry data as a bindable dependency view model for one chosen version.
 * Setting Version looks up that version's registry entry, falls back to the package itself when
 * the version isn't listed, and raises change notifications for the properties that depend on it.
 * Description, home page and repository URL read from that cached entry, and home page and
 * repository fall back to package-level values when it has none. A null package makes the model
 * invalid, and the data getters then return null or an empty sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Data.NpmService;
using Telerik.BlackDragon.Common.SemVer;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels
{
	public class NpmPackageViewModel : ViewModelBase, IDependencyViewModel
	{
		private readonly NpmPackage npmPackage;
	    private readonly string name;
	    private string currentVersion;
        /// <summary>
        /// Registry entry for the current version, or the package itself when that version isn't
        /// listed; only the Version setter assigns it, and only while the package is valid.
        /// </summary>
        private INpmRegistryEntry currentVersionNpmPackage;

		public string Version 
		{
			get
			{
				return this.currentVersion;
			}
			set
			{
                // An unchanged value returns early, so no events fire and the cached entry isn't
                // looked up again.
                if (!string.Equals(this.currentVersion, value))
                {
                    this.currentVersion = value;
                    this.RaisePropertyChanged(() => this.Version);

                    if (this.IsValid)
                    {
                        // Example: with only "1.0.0" and "2.0.0" listed, setting "3.0.0" falls
                        // back to package-level data instead of failing the dictionary lookup.
                        this.currentVersionNpmPackage = this.npmPackage.ContainsVersion(this.currentVersion) ? this.npmPackage.Versions[this.currentVersion] : this.npmPackage;
                        // These three getters read the cached entry, so bindings must be told to
                        // re-read them once it changes.
                        this.RaisePropertyChanged(() => this.Description);
                        this.RaisePropertyChanged(() => this.Url);
                        this.RaisePropertyChanged(() => this.RepositoryUrl);
                    }
                }
			}
		}

	    public bool IsValid { get { return this.npmPackage != null; } }

	    public bool HasUpdate { get; private set; }

		public string Name
	    {
	        get
	        {
	            return this.name;
	        }
	    }

        /// <summary>
        /// Same value as Name, the name given to the constructor, not one read from the package
        /// data.
        /// </summary>
        public string Identifier { get { return this.name; } }

        public string Description
        {
            get
            {
                return this.GetDescription();
            }
        }

        public string Url
        {
            get
            {
                return this.GetHomePage();
            }
        }

        public string RepositoryUrl
        {
            get
            {
                return this.GetRepositoryUrl();
            }
        }

        public IEnumerable<string> Versions
        {
            get
            {
                return this.GetVersions();
            }
        }

		public bool HasVariables 
		{
			get
			{
				return this.Variables.Any();
			}
		}

	    public IEnumerable<VariableViewModel> Variables { get; set; }

        /// <summary>
        /// Starts on the package's LatestVersion.
        /// </summary>
        public NpmPackageViewModel(NpmPackage npmPackage, string name)
            : this(npmPackage, name, npmPackage.LatestVersion)
        {
        }

        public NpmPackageViewModel(NpmPackage npmPackage, string name, string version, IEnumerable<VariableViewModel> dependencyVariables = null)
		{
            this.name = name;
            this.npmPackage = npmPackage;
            // Assigned through the property so the entry lookup and notifications run; the fields
            // above must be set first because the setter reads npmPackage.
            this.Version = version;

            // Parses each listed version with ToSemVer and takes the greatest by its ordering;
            // with no versions the result is null and HasUpdate stays false.
            var latestVersion = this.Versions.Select(v => v.ToSemVer()).OrderByDescending(v => v).FirstOrDefault();

            if (latestVersion != null)
            {
                this.HasUpdate = latestVersion.IsNewerThan(this.Version.ToSemVer());
            }

            // A null argument becomes an empty sequence, so HasVariables can call Any without a
            // null check.
            this.Variables = dependencyVariables != null ? dependencyVariables : Enumerable.Empty<VariableViewModel>();
		}

        private string GetDescription()
        {
            if (!this.IsValid)
            {
                return null;
            }

            return this.currentVersionNpmPackage.Description;
        }

        private string GetHomePage()
        {
            if (this.IsValid)
            {
                // A version-level home page wins; a null or empty one defers to the package-level
                // value.
                if (!string.IsNullOrEmpty(this.currentVersionNpmPackage.HomePage))
                {
                    return this.currentVersionNpmPackage.HomePage;
                }
                return this.npmPackage.HomePage;
            }
  
            return null;
        }

        private string GetRepositoryUrl()
        {
            if (this.IsValid)
            {
                // Both the repository object and its Url must be present at version level,
                // otherwise the package-level repository URL, or null, is used.
                if (this.currentVersionNpmPackage.Repository != null && !string.IsNullOrEmpty(this.currentVersionNpmPackage.Repository.Url))
                {
                    return this.currentVersionNpmPackage.Repository.Url;
                }
                return this.npmPackage.Repository != null ? this.npmPackage.Repository.Url : null;
            }

            return null;
        }

        private IEnumerable<string> GetVersions()
        {
            if (!this.IsValid)
            {
                return Enumerable.Empty<string>();
            }

            // The keys of the Versions map, the same keys the Version setter checks with
            // ContainsVersion.
            return this.npmPackage.Versions.Keys;
        }
	}
}
