/*
 * Plugin metadata: platforms go through LegacyTnsPlatformsDictionaryConverter, which strips "tns-"
 * and accepts version strings or objects, while variables map names to default values.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Common.Data.NpmService
{
    public class NpmPluginNativeScriptData
    {
        [JsonProperty("platforms")]
        [JsonConverter(typeof(LegacyTnsPlatformsDictionaryConverter))]
        public IDictionary<string, string> Platforms { get; set; }

        [JsonProperty("variables")]
        public IDictionary<string, NpmPluginVariablesData> Variables { get; set; }
    }
}
