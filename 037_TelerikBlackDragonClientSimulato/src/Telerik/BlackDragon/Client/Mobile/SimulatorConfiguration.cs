using System;
using System.Collections.Generic;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// Describes a configuration for the simulator.
    /// </summary>
    public class SimulatorConfiguration
    {
        /// <summary>
        /// Occurs when the configuration has been changed.
        /// </summary>
        public event EventHandler ConfigurationChanged;

        /// <summary>
        /// Gets or sets the supported orientations.
        /// </summary>
        public MobileInterfaceOrientations Orientations { get; set; }

        /// <summary>
        /// Gets or sets the status bar style.
        /// </summary>
        public iOSStatusBarStyle StatusBarStyle { get; set; }

        /// <summary>
        /// Gets or sets the framework of the project.
        /// </summary>
        public string Framework { get; set; }

        /// <summary>
        /// Gets or sets the version of the framework.
        /// </summary>
        public Version FrameworkVersion { get; set; }

        /// <summary>
        /// Gets or sets the base path of the project.
        /// </summary>
        public string BasePath { get; set; }

        /// <summary>
        /// Gets or sets the base URL of the application.
        /// </summary>
        public string BaseUrl { get; set; }

        /// <summary>
        /// Gets or sets the name of the entry file.
        /// </summary>
        public string IndexFileName { get; set; }

        /// <summary>
        /// Gets or sets the build configuration.
        /// </summary>
        public string Configuration { get; set; }

        /// <summary>
        /// Gets or sets the application identifier.
        /// </summary>
        public string ApplicationIdentifier { get; set; }

        /// <summary>
        /// Application version, copied in ApplyConfiguration and shown to device services.
        /// </summary>
        public string ApplicationVersion { get; set; }

        /// <summary>
        /// Gets or sets the path of the core plugins.
        /// </summary>
        public string CorePluginsPath { get; set; }

        /// <summary>
        /// Gets or sets the list of plugins.
        /// </summary>
        public IEnumerable<string> Plugins { get; set; }

        /// <summary>
        /// Gets or sets the assembly paths.
        /// </summary>
        public string AssemblyPaths { get; set; }

        /// <summary>
        /// Gets or sets the supported platforms.
        /// </summary>
        public IEnumerable<DevicePlatform> SupportedPlatforms { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether feature tracking is enabled.
        /// </summary>
        public bool IsFeatureTrackingEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether exception tracking is enabled.
        /// </summary>
        public bool IsExceptionTrackingEnabled { get; set; }

        /// <summary>
        /// Gets or sets the analytics account code.
        /// </summary>
        public string AnalyticsAccountCode { get; set; }

        /// <summary>
        /// Applies new configuration.
        /// </summary>
        /// <param name="configuration">The new configuration.</param>
        public void ApplyConfiguration(SimulatorConfiguration configuration)
        {
            // Copies each property by reference, so Plugins and SupportedPlatforms share the
            // source's collections.
            this.Orientations = configuration.Orientations;
            this.StatusBarStyle = configuration.StatusBarStyle;
            this.Framework = configuration.Framework;
            this.FrameworkVersion = configuration.FrameworkVersion;
            this.BasePath = configuration.BasePath;
            this.BaseUrl = configuration.BaseUrl;
            this.IndexFileName = configuration.IndexFileName;
            this.Configuration = configuration.Configuration;
            this.ApplicationIdentifier = configuration.ApplicationIdentifier;
            this.ApplicationVersion = configuration.ApplicationVersion;
            this.CorePluginsPath = configuration.CorePluginsPath;
            this.Plugins = configuration.Plugins;
            this.AssemblyPaths = configuration.AssemblyPaths;
            this.SupportedPlatforms = configuration.SupportedPlatforms;
            this.IsFeatureTrackingEnabled = configuration.IsFeatureTrackingEnabled;
            this.IsExceptionTrackingEnabled = configuration.IsExceptionTrackingEnabled;
            this.AnalyticsAccountCode = configuration.AnalyticsAccountCode;

            // Raised once after every property is set, so handlers never see a half-applied
            // configuration.
            RaiseConfigurationChanged();
        }

        #region Private methods

        private void RaiseConfigurationChanged()
        {
            // Copied to a local so a handler unsubscribing on another thread cannot make the call
            // throw on null.
            var handler = this.ConfigurationChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
