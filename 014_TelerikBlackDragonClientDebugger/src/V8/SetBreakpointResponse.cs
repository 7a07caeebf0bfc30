/*
 * Reply to setting a breakpoint: what kind of target it was set on, the new breakpoint's id, and
 * its line and column.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    internal class SetBreakpointResponse
    {
        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public TargetType TargetType { get; set; }

        [JsonProperty("breakpoint")]
        public int Breakpoint { get; set; }

        [JsonProperty("line")]
        public int Line { get; set; }

        [JsonProperty("column")]
        public int Column { get; set; }
    }
}
