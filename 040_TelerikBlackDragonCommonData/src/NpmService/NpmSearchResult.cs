/*
 * Holds one page of npm search results: the deserialized "results" entries and the "total" count.
 */
namespace Telerik.BlackDragon.Common.Data.NpmService {
    using System.Collections.Generic;

    using Newtonsoft.Json;

    public class NpmSearchResult {

        [JsonProperty("results")]
        public IEnumerable<NpmSearchPackageEntry> Results { get; set; }

        [JsonProperty("total")]
        public int Total { get; set; }
    }
}
