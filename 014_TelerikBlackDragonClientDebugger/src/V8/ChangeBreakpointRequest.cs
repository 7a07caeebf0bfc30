/*
 * Request body for changing an existing breakpoint by id: whether it is enabled, its condition and
 * its ignore count.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    using Newtonsoft.Json;

    internal class ChangeBreakpointRequest
    {
        [JsonProperty("breakpoint")]
        public int BreakpointId { get; set; }

        [JsonProperty("enabled")]
        public bool IsEnabled { get; set; }

        [JsonProperty("condition")]
        public string Condition { get; set; }

        [JsonProperty("ignoreCount")]
        public int IgnoreCount { get; set; }
    }
}
