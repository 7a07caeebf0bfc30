using System;
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Common.Data.NpmService {
    /// <summary>
    /// One search hit. Each field may come back as a single value or as an array, which the
    /// converter reduces to its first item.
    /// </summary>
    public class NpmSearchPackageEntry
    {
        [JsonConverter(typeof(SingleItemArrayConverter<string>))]
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the author
        /// </summary>
        [JsonProperty("author")]
        [JsonConverter(typeof(SingleItemArrayConverter<string>))]
        public string Author { get; set; }

        /// <summary>
        /// Gets or sets the modified date
        /// </summary>
        [JsonProperty("modified")]
        [JsonConverter(typeof(SingleItemArrayConverter<DateTime>))]
        public DateTime Modified { get; set; }

        /// <summary>
        /// Gets or sets the version
        /// </summary>
        [JsonProperty("version")]
        [JsonConverter(typeof(SingleItemArrayConverter<string>))]
        public string Version { get; set; }

        /// <summary>
        /// Gets or sets the rating
        /// </summary>
        [JsonProperty("rating")]
        [JsonConverter(typeof(SingleItemArrayConverter<float>))]
        public float Rating { get; set; }
    }
}
