/*
 * Holds the defaultValue of one plugin variable read from JSON.
 */
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Common.Data.NpmService
{
    public class NpmPluginVariablesData
    {
        [JsonProperty("defaultValue")]
        public string DefaultValue { get; set; }
    }
}
