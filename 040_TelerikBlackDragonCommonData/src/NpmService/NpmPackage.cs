/*
 * Models an npm registry package document for Json.NET, mapping lowercase registry keys onto
 * properties. Fields that may appear as a string or an array go through SingleItemArrayConverter,
 * which keeps the first element.
 */
namespace Telerik.BlackDragon.Common.Data.NpmService {
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public class NpmPackage : INpmRegistryEntry {

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("homepage")]
        [JsonConverter(typeof(SingleItemArrayConverter<string>))]
        public string HomePage { get; set; }

        [JsonProperty("repository")]
        public Repository Repository { get; set; }

        /// <summary>
        /// Each version entry is keyed by its version string and read through
        /// ErrorSkippingDictionaryConverter.
        /// </summary>
        [JsonProperty("versions")]
        [JsonConverter(typeof(ErrorSkippingDictionaryConverter<string, NpmVersion>))]
        public IDictionary<string, NpmVersion> Versions { get; set; }

        [JsonProperty("dist-tags")]
        public IDictionary<string, string> DistTags { get; set; }

        /// <summary>
        /// Returns the "latest" dist-tag, for example "2.1.0" from {"latest": "2.1.0"}, or null
        /// when no dist-tags were deserialized.
        /// </summary>
        public string LatestVersion {
            get {
                if (this.DistTags != null) {
                    return this.DistTags["latest"];
                } else {
                    return null;
                }
            }
        }

        [JsonProperty("author")]
        public NpmAuthor Author { get; set; }

        [JsonProperty("license")]
        [JsonConverter(typeof(SingleItemArrayConverter<string>))]
        public string License { get; set; }

        [JsonProperty("keywords")]
        public IEnumerable<string> Keywords { get; set; }
    }
}
