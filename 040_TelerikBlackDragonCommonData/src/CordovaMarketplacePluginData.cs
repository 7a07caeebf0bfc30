/*
 * Describes a marketplace Cordova plugin and defines value equality for it. It adds publisher,
 * authors, download count and supported version to the identity, assets and Android permissions
 * inherited from CordovaPluginData. Equality chains downward through the typed Equals overloads,
 * and each GetHashCode folds the base hash in first. This keeps objects that compare equal hashing
 * alike, so they can be dictionary keys or set members. MarketplacePluginPublisher supplies
 * name-and-URL equality, which the plugin comparison reaches through the static object.Equals.
 */
namespace Telerik.BlackDragon.Common.Data {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class CordovaMarketplacePluginData : CordovaPluginData, IMarketplacePluginData {
        public MarketplacePluginPublisher Publisher { get; set; }

        public IEnumerable<string> Authors { get; set; }

        public int DownloadsCount { get; set; }

        public string SupportedVersion { get; set; }

        /// <summary>
        /// Any object that is not a CordovaMarketplacePluginData, including a plain
        /// CordovaPluginData, compares unequal here.
        /// </summary>
        public override bool Equals(object obj) {
            return this.Equals(obj as CordovaMarketplacePluginData);
        }

        public bool Equals(CordovaMarketplacePluginData other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            // Assets and permissions are already compared inside base.Equals, so the last two
            // checks repeat that work. Authors order matters, and a null Authors equals only
            // another null Authors.
            return base.Equals(other)
                   && Equals(this.Publisher, other.Publisher)
                   && (ReferenceEquals(this.Authors, other.Authors)
                       || (this.Authors != null && other.Authors != null
                           && Enumerable.SequenceEqual(this.Authors, other.Authors)))
                   && this.DownloadsCount == other.DownloadsCount
                   && Equals(this.SupportedVersion, other.SupportedVersion)
                   && Equals(this.Assets, other.Assets)
                   && Equals(this.AndroidRequiredPermissions, other.AndroidRequiredPermissions);
        }

        /// <summary>
        /// Mixes each field as hash * 23 + fieldHash, starting from 17, inside unchecked so
        /// overflow wraps instead of throwing. Assets and permissions enter only through the base
        /// hash.
        /// </summary>
        public override int GetHashCode() {

            unchecked {
                var hash = 17;
                hash = hash * 23 + base.GetHashCode();
                // A null publisher adds 0, so it hashes the same as a publisher whose own hash is
                // 0.
                hash = hash * 23 + (this.Publisher != null ? this.Publisher.GetHashCode() : 0);
                // This hashes the Authors names in order, so content-equal instances hash alike.
                hash = hash * 23 + (this.Authors != null
                    ? this.Authors.Aggregate(17, (h, a) => h * 23 + (a != null ? a.GetHashCode() : 0))
                    : 0);
                hash = hash * 23 + this.DownloadsCount.GetHashCode();
                hash = hash * 23 + (this.SupportedVersion != null ? this.SupportedVersion.GetHashCode() : 0);
                return hash;
            }
        }
    }

    /// <summary>
    /// Holds a publisher's name and URL; two publishers are equal when both strings match, and a
    /// null string matches only another null.
    /// </summary>
    public class MarketplacePluginPublisher : IEquatable<MarketplacePluginPublisher> {
        public string Name { get; set; }

        public string Url { get; set; }

        public bool Equals(MarketplacePluginPublisher other) {
            if (ReferenceEquals(null, other)) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            return Equals(this.Name, other.Name) && Equals(this.Url, other.Url);
        }

        public override bool Equals(object obj) {
            return this.Equals(obj as MarketplacePluginPublisher);
        }

        /// <summary>
        /// With Name and Url both null this gives (17 * 23 + 0) * 23 + 0 = 8993.
        /// </summary>
        public override int GetHashCode() {
            unchecked {
                var hash = 17;
                hash = hash * 23 + (this.Name != null ? this.Name.GetHashCode() : 0);
                hash = hash * 23 + (this.Url != null ? this.Url.GetHashCode() : 0);
                return hash;
            }
        }
    }
}
