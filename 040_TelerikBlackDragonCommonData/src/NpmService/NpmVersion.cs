/*
 * Models one version of an npm package for Json.NET, including its optional "nativescript"
 * section. It flattens that section's plugin variables into name-to-default-value pairs.
 */
namespace Telerik.BlackDragon.Common.Data.NpmService {
    using System.Collections.Generic;
    using System.Linq;

    using Newtonsoft.Json;

    public class NpmVersion : INpmRegistryEntry {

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
        /// Gets or sets the version
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("nativescript")]
        public NpmPluginNativeScriptData NativeScriptData { get; set; }

        /// <summary>
        /// Always returns a new dictionary, empty when there is no NativeScript data or variables,
        /// so callers may modify it freely. Entries whose value object is null are dropped. For
        /// example {"A": {DefaultValue "x"}, "B": null} yields {"A": "x"}.
        /// </summary>
        public IDictionary<string, string> GetNativeScriptVariablesSafe() {
            if (this.NativeScriptData != null && this.NativeScriptData.Variables != null) {
                return this.NativeScriptData.Variables.Where(v => v.Value != null).ToDictionary(v => v.Key, v => v.Value.DefaultValue);
            } else {
                return new Dictionary<string, string>();
            }
        }
    }
}
