namespace Telerik.BlackDragon.Common.Data.NpmService {
    using Newtonsoft.Json;

    /// <summary>
    /// Repository entry of a package, read from its type and url fields.
    /// </summary>
    public class Repository
    {
        private const string TypeString = "type";
        private const string UrlString = "url";

        /// <summary>
        /// Gets or sets the type
        /// </summary>
        [JsonProperty(TypeString)]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the URL
        /// </summary>
        [JsonProperty(UrlString)]
        public string Url { get; set; }
    }
}
