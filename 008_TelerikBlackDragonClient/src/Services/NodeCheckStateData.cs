/*
 * Pairs a node identifier with a checked flag, mapped to the JSON keys id and checkState.
 */
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.Services
{
    public class NodeCheckStateData
    {
        [JsonProperty("id")]
        public string Identifier { get; set; }

        [JsonProperty("checkState")]
        public bool CheckState { get; set; }
    }
}
