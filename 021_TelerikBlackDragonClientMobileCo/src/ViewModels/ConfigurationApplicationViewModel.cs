/*
 * Holds the editable application identifier and display name for one configuration. Changing the
 * identifier validates it and rebuilds a list of platform-compatibility warnings.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

using Telerik.Windows.Data;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    public class ConfigurationApplicationViewModel : ViewModelBase
	{
        public RadObservableCollection<ValidationWarning> AppIdentifierWarnings
		{
			get;
			private set;
		}

		public string Configuration
		{
			get;
			private set;
		}

        private string applicationIdentifier;
        /// <summary>
        /// The pattern needs at least two characters. The first must be alphanumeric, the last
        /// alphanumeric or a hyphen, and dots, underscores and hyphens may appear in between. For
        /// example, "com.app" passes, while ".app" and "a" fail.
        /// </summary>
        [Required]
        [RegularExpression("^[a-zA-Z0-9]+[a-zA-Z0-9\\._-]*[a-zA-Z0-9\\-]+$", ErrorMessage = "Consists of one or more alphanumeric strings, separated by a dot. The strings must be valid uniform type identifiers (UTIs), containing letters, numbers, hyphens, underscores or periods.")]
        public string ApplicationIdentifier
        {
            get { return this.applicationIdentifier; }
            set
            {
                if (this.applicationIdentifier != value)
                {
                    this.applicationIdentifier = value;
                    this.ValidateAndRaisePropertyChanged(value, "ApplicationIdentifier");
                    // Runs after every real change, so AppIdentifierWarnings always describes the
                    // current identifier.
                    this.CheckAppIdentifierPlatformCompatibility();
                }
            }
        }

        private string displayName;
		public string DisplayName
		{
			get { return this.displayName; }
			set
            {
                if (this.displayName != value)
                {
                    this.displayName = value;
                    this.RaisePropertyChanged("DisplayName");
                }
            }
		}

        public ConfigurationApplicationViewModel(string configuration, string applicationIdentifier, string displayName)
        {
            // This must be created before ApplicationIdentifier is assigned, because that setter
            // clears and refills this collection.
            this.AppIdentifierWarnings = new RadObservableCollection<ValidationWarning>();
            this.Configuration = configuration;
            this.DisplayName = displayName;
            // If the value passed in is null, it equals the field's default, so the setter skips
            // validation and leaves the warning list empty.
            this.ApplicationIdentifier = applicationIdentifier;
        }

        private void CheckAppIdentifierPlatformCompatibility()
        {
            var warnings = ValidationWarningHelper.CheckAppIdentifierPlatformCompatibility(this.ApplicationIdentifier);
            this.AppIdentifierWarnings.Clear();
            this.AppIdentifierWarnings.AddRange(warnings);
        }
    }
}
