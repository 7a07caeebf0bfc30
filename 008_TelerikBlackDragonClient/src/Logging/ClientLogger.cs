using System;
using System.ComponentModel.Composition;
using System.Runtime.Serialization;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Logging
{
    /// <summary>
    /// Provides the default logging implementation for the client.
    /// </summary>
    public sealed class ClientLogger : Logger
    {
        private readonly Lazy<bool> isVerboseLoggingEnabled;

        /// <summary>
        /// Gets or sets the local settings service.
        /// </summary>
        /// <value>
        /// The local settings service.
        /// </value>
        [Import]
        public ILocalSettingsService LocalSettingsService { get; set; }

        /// <summary>
        /// Gets a value indicating whether the verbose logging is enabled.
        /// </summary>
        /// <value>
        /// <c>true</c> if the verbose logging is enabled; otherwise, <c>false</c>.
        /// </value>
        public override bool IsVerboseLoggingEnabled
        {
            // Later changes to the stored setting are not seen, since the Lazy value is computed
            // only once.
            get { return this.isVerboseLoggingEnabled.Value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientLogger"/> class.
        /// </summary>
        public ClientLogger()
        {
            // Deferred because LocalSettingsService is property-injected and still null during
            // construction; the value is read once on first use and then cached for the logger's
            // lifetime.
            this.isVerboseLoggingEnabled = new Lazy<bool>(this.GetIsVerboseEnabled);
        }

        /// <summary>
        /// Gets whether verbose logging is enabled.
        /// </summary>
        /// <returns></returns>
        private bool GetIsVerboseEnabled()
        {
            var settings = this.LocalSettingsService.GetSetting<LoggerSettings>();
            // A missing settings entry means verbose logging is off.
            return settings != null && settings.EnableVerboseLogging;
        }

        /// <summary>
        /// Provides logger's settings.
        /// </summary>
        [DataContract]
        public class LoggerSettings
        {
            /// <summary>
            /// Gets or sets a value indicating whether to enable verbose logging.
            /// </summary>
            /// <value>
            /// <c>true</c> if verbose logging is enabled; otherwise, <c>false</c>.
            /// </value>
            [DataMember]
            public bool EnableVerboseLogging { get; set; }
        }
    }
}
