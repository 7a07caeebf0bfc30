/*
 * Holds the list of marketplace versions published for one plugin, together with its identifier,
 * default version, framework and page URL. Base equality and hashing cover only those four
 * strings. VersionsRetrievalFailed and the Versions sequence are left out, so each subclass adds
 * its own typed Versions comparison on top. NativeScriptMarketplacePluginVersionsData does this
 * for NativeScript plugins by hiding Versions behind a typed property over the same field.
 */
namespace Telerik.BlackDragon.Common.Data {
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Telerik.BlackDragon.Common.Data.NativeScript;

    public abstract class MarketplacePluginVersionsDataBase : IEquatable<MarketplacePluginVersionsDataBase> {
        /// <summary>
        /// A public field rather than a property, shared by the typed Versions properties that
        /// subclasses declare with new.
        /// </summary>
        public IEnumerable<IMarketplacePluginData> Versions;

        public string Identifier { get; set; }

        public string DefaultVersion { get; set; }

        public string Framework { get; set; }

        public string PageUrl { get; set; }

        public bool VersionsRetrievalFailed { get; set; }

        public bool Equals(MarketplacePluginVersionsDataBase other) {
            if (ReferenceEquals(null, other)) {
                return false;
            }

            if (ReferenceEquals(this, other)) {
                return true;
            }

            // Two instances that differ only in Versions or VersionsRetrievalFailed are equal at
            // this level.
            return Equals(this.Identifier, other.Identifier) &&
                Equals(this.DefaultVersion, other.DefaultVersion) &&
                Equals(this.Framework, other.Framework) &&
                Equals(this.PageUrl, other.PageUrl);
        }

        public override bool Equals(object obj) {
            return this.Equals(obj as MarketplacePluginVersionsDataBase);
        }

        /// <summary>
        /// Hashes exactly the four strings that Equals compares, each null counting as 0, so equal
        /// instances always hash alike.
        /// </summary>
        public override int GetHashCode() {
            unchecked {
                var hash = 17;
                hash = hash * 23 + (this.Identifier != null ? this.Identifier.GetHashCode() : 0);
                hash = hash * 23 + (this.DefaultVersion != null ? this.DefaultVersion.GetHashCode() : 0);
                hash = hash * 23 + (this.Framework != null ? this.Framework.GetHashCode() : 0);
                hash = hash * 23 + (this.PageUrl != null ? this.PageUrl.GetHashCode() : 0);

                return hash;
            }
        }
    }

    public class NativeScriptMarketplacePluginVersionsData : MarketplacePluginVersionsDataBase {
        /// <summary>
        /// Reads and writes the base field; the getter casts each item lazily and throws
        /// InvalidCastException on enumeration if an item is not NativeScript data.
        /// </summary>
        public new IEnumerable<NativeScriptMarketplacePluginData> Versions {
            get { return base.Versions.Cast<NativeScriptMarketplacePluginData>(); }
            set { base.Versions = value; }
        }

        /// <summary>
        /// Starts with an empty sequence so the getter's Cast has a non-null source before any
        /// assignment.
        /// </summary>
        public NativeScriptMarketplacePluginVersionsData() {
            this.Versions = Enumerable.Empty<NativeScriptMarketplacePluginData>();
        }

        /// <summary>
        /// Versions must match in count, order and per-item Equals.
        /// </summary>
        public bool Equals(NativeScriptMarketplacePluginVersionsData other) {
            return base.Equals(other) &&
                Enumerable.SequenceEqual(this.Versions, other.Versions);
        }

        public override bool Equals(object obj) {
            return this.Equals(obj as NativeScriptMarketplacePluginVersionsData);
        }

        public override int GetHashCode() {
            unchecked {
                var hash = base.GetHashCode();
                // This hashes each version in order, so the hash follows content as Equals does.
                if (this.Versions != null) {
                    foreach (var version in this.Versions) {
                        hash = hash * 31 + (version != null ? version.GetHashCode() : 0);
                    }
                }

                return hash;
            }
        }
    }
}
