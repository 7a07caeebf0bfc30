using System;

namespace Telerik.BlackDragon.Common.Data {
    /// <summary>
    /// Plugin data for Cordova, adding the assets and Android permissions the plugin requires.
    /// </summary>
    public class CordovaPluginData : PluginDataBase {
        /// <summary>
        /// Gets or sets the plugin assets.
        /// </summary>
        public string[] Assets { get; set; }

        /// <summary>
        /// Gets or sets Android permissions required by the plugin.
        /// </summary>
        public string[] AndroidRequiredPermissions { get; set; }

        #region Object overrides

        /// <inheritdoc />
        public bool Equals(CordovaPluginData other) {
            // The arrays are compared by reference, not by element.
            return base.Equals(other) && Equals(this.Assets, other.Assets) &&
                   Equals(this.AndroidRequiredPermissions, other.AndroidRequiredPermissions);
        }

        /// <inheritdoc />
        public override bool Equals(object other) {
            // Goes through the typed Equals, which also compares the assets and permissions.
            return this.Equals(other as CordovaPluginData);
        }

        /// <inheritdoc />
        public override int GetHashCode() {
            unchecked {
                var hash = base.GetHashCode();
                hash = hash * 23 + (this.Assets != null ? this.Assets.GetHashCode() : 0);
                hash = hash * 23 + (this.AndroidRequiredPermissions != null ? this.AndroidRequiredPermissions.GetHashCode() : 0);

                return hash;
            }
        }
        #endregion

        /// <summary>
        /// Produces the record as "identifier@version", or the bare identifier when there is no
        /// version.
        /// </summary>
        public string ToProjectPropertiesRecord() {
            return ToProjectPropertiesRecord(this.Identifier, this.Version);
        }

        public static string ToProjectPropertiesRecord(string identifier, string version) {
            if (string.IsNullOrEmpty(version)) {
                return identifier;
            }

            return $"{identifier}@{version}";
        }
    }
}
