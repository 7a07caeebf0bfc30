/*
 * Holds every marketplace version of one Cordova plugin. It narrows the base Versions sequence to
 * CordovaMarketplacePluginData items and adds those versions, in order, to the base equality and
 * hash.
 */
namespace Telerik.BlackDragon.Common.Data {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Telerik.BlackDragon.Common.Data.NativeScript;

    public class CordovaMarketplacePluginVersionsData : MarketplacePluginVersionsDataBase {
        /// <summary>
        /// The getter casts lazily, so an item of another type in base.Versions throws
        /// InvalidCastException only when the sequence is enumerated.
        /// </summary>
        public new IEnumerable<CordovaMarketplacePluginData> Versions {
            get { return base.Versions.Cast<CordovaMarketplacePluginData>(); }
            set { base.Versions = value; }
        }

        public CordovaMarketplacePluginVersionsData() {
            this.Versions = Enumerable.Empty<CordovaMarketplacePluginData>();
        }

        /// <summary>
        /// A null other fails base.Equals first, so SequenceEqual is never reached with null.
        /// </summary>
        public bool Equals(CordovaMarketplacePluginVersionsData other) {
            return base.Equals(other) &&
                Enumerable.SequenceEqual(this.Versions, other.Versions);
        }

        public override bool Equals(object obj) {
            return this.Equals(obj as CordovaMarketplacePluginVersionsData);
        }

        /// <summary>
        /// Each step computes hash * 29 + versionHash, so the same versions in a different order
        /// usually hash differently.
        /// </summary>
        public override int GetHashCode() {
            unchecked {
                var hash = base.GetHashCode();
                // This hashes each version in order, so the hash follows content as Equals does.
                if (this.Versions != null) {
                    foreach (var version in this.Versions) {
                        hash = hash * 29 + (version != null ? version.GetHashCode() : 0);
                    }
                }

                return hash;
            }
        }
    }
}
