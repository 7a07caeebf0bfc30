namespace Telerik.BlackDragon.Client.UI.Settings
{
    using Common.Settings;
    using ViewModels;

    /// <summary>
    /// The base view model for a configuration page.
    /// </summary>
    /// <typeparam name="T">The type of the settings object that the model edits.</typeparam>
    public abstract class ConfigurationPageViewModelBase<T> : BusyViewModel, IConfigurationPageViewModel
        where T : class
    {
        private T settingsObject;

        /// <summary>
        /// Gets or sets the settings instance.
        /// </summary>
        /// <value>
        /// The settings.
        /// </value>
        public ISettings Settings { get; set; }

        /// <summary>
        /// Gets the settings object.
        /// </summary>
        protected T SettingsObject
        {
            get
            {
                // The cloned copy is preferred so edits stay local until SaveSettings; the plain
                // Get is the fallback when no clone is returned. The value is cached until
                // RefreshSettingsObject.
                return this.settingsObject ?? (this.settingsObject = this.Settings.GetClonedObject<T>() ?? this.Settings.Get<T>());
            }
        }

        /// <summary>
        /// Saves the settings in the settings object.
        /// </summary>
        public virtual void SaveSettings()
        {
            // Reading SettingsObject here creates it when it was never read, so saving an
            // untouched page writes the current values back.
            this.Settings.Set(this.SettingsObject);
        }

        /// <summary>
        /// Refreshes the settings object by clearing its value.
        /// </summary>
        protected void RefreshSettingsObject()
        {
            // The next read loads a fresh copy, discarding unsaved edits.
            this.settingsObject = null;
        }
    }
}
