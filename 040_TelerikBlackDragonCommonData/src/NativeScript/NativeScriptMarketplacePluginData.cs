/*
 * Describes a NativeScript marketplace plugin. It adds publisher, authors, download count and
 * supported version to the identifier and version that PluginDataBase already compares. Its hash
 * mixes the same fields in the same order that Equals checks, which keeps equal objects hashing
 * alike.
 */
namespace Telerik.BlackDragon.Common.Data.NativeScript {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class NativeScriptMarketplacePluginData : PluginDataBase, IMarketplacePluginData {
        public MarketplacePluginPublisher Publisher { get; set; }

        public IEnumerable<string> Authors { get; set; }

        public int DownloadsCount { get; set; }

        public string SupportedVersion { get; set; }

        /// <summary>
        /// Objects of any other type, including other PluginDataBase subclasses, compare unequal.
        /// </summary>
        public override bool Equals(object obj) {
            return this.Equals(obj as NativeScriptMarketplacePluginData);
        }

        public bool Equals(NativeScriptMarketplacePluginData other) {
            if (ReferenceEquals(other, null)) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            // Authors are compared by sequence, so order matters, and a null Authors only
            // equals another null Authors.
            return base.Equals(other)
                   && Equals(this.Publisher, other.Publisher)
                   && (this.Authors == null ? other.Authors == null : other.Authors != null && Enumerable.SequenceEqual(this.Authors, other.Authors))
                   && this.DownloadsCount == other.DownloadsCount
                   && Equals(this.SupportedVersion, other.SupportedVersion);
        }

        public override int GetHashCode() {
            unchecked {
                var hash = 17;
                // base.GetHashCode covers only Identifier and Version, matching the base.Equals
                // check above. The multiplier 29 differs from the Cordova class but plays the same
                // mixing role.
                hash = hash * 29 + base.GetHashCode();
                hash = hash * 29 + (this.Publisher != null ? this.Publisher.GetHashCode() : 0);
                // This hashes the Authors collection by its contents, in order, matching Equals.
                hash = hash * 29 + (this.Authors != null ? this.Authors.Aggregate(17, (h, a) => h * 31 + (a != null ? a.GetHashCode() : 0)) : 0);
                hash = hash * 29 + this.DownloadsCount.GetHashCode();
                hash = hash * 29 + (this.SupportedVersion != null ? this.SupportedVersion.GetHashCode() : 0);
                return hash;
            }
        }
    }
}
