using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Common.Data {
    using Telerik.BlackDragon.Common.Data.MobileService;

    /// <summary>
    /// Provides a base abstraction for all plugins.
    /// </summary>
    public abstract class PluginDataBase : IPluginData, IEquatable<PluginDataBase> {

        /// <summary>
        /// Gets or sets the name of the plugin (e. g. Camera).
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the identifier of the plugin (e. g. org.apache.cordova.camera).
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Gets or sets the version of the plugin (official semver formatting expected e. g. major.minor.patch - 1.3.9).
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the plugin description - short sentence - for display in the frontend.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the URL to the plugin navigation page, e. g. https://cordova.apache.org/news/2015/12/29/plugins-release-r2.0.0/
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets the compatible platforms.
        /// </summary>
        public IEnumerable<DevicePlatform> Platforms { get; set; }

        /// <summary>
        /// Gets or sets the project stack variables.
        /// </summary>
        public IEnumerable<string> Variables { get; set; }

        /// <summary>
        /// Creates a new instance of the <see cref="PluginDataBase"/> class.
        /// </summary>
        public PluginDataBase() {
            // Starts empty so readers can enumerate Variables without a null check; Platforms is
            // not initialised and may be null.
            this.Variables = new string[0];
        }

        /// <inheritdoc />
        public bool Equals(PluginDataBase other) {
            // The same instance is equal to itself without comparing any fields.
            if (ReferenceEquals(this, other)) {
                return true;
            }

            // When the argument is null or not a PluginDataBase, the result is false, because
            // Equals(object) passes it through an "as" cast.
            if (ReferenceEquals(null, other)) {
                return false;
            }

            // Only Identifier and Version define identity, so two records for the same plugin
            // release match even when Name, Description or Url differ.
            return this.Identifier == other.Identifier && this.Version == other.Version;
        }

        /// <inheritdoc />
        public override bool Equals(object other) {
            return this.Equals(other as PluginDataBase);
        }

        /// <inheritdoc />
        public override int GetHashCode() {
            // We do not need a very strong hash function because the risk of collision is very low.
            var hash = 17;
            // Uses the same two fields as Equals, so equal instances hash alike. A null field
            // contributes 0; for example, both null gives 17 * 23 * 23 = 8993.
            hash = hash * 23 + (this.Identifier != null ? this.Identifier.GetHashCode() : 0);
            // This runs in the project's default overflow context, not in an unchecked block.
            hash = hash * 23 + (this.Version != null ? this.Version.GetHashCode() : 0);
            return hash;
        }
    }
}
