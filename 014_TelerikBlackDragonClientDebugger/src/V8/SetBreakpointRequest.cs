/*
 * Arguments for setting a breakpoint over the V8 protocol: the target kind as an enum name, the
 * target, a line and column, the enabled flag, a condition and an ignore count.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    // http://code.google.com/p/v8/wiki/DebuggerProtocol#Setting_breakpoint
    internal class SetBreakpointRequest
    {
        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public TargetType TargetType { get; set; }

        /// <summary>
        /// Declared as object, so its JSON form follows the runtime value, whatever TargetType
        /// calls for.
        /// </summary>
        [JsonProperty("target")]
        public object Target { get; set; }

        [JsonProperty("line")]
        public int Line { get; set; }
        
        [JsonProperty("column")]
        public int Column { get; set; }

        [JsonProperty("enabled")]
        public bool IsEnabled { get; set; }

        [JsonProperty("condition")]
        public string Condition { get; set; }

        [JsonProperty("ignoreCount")]
        public int IgnoreCount { get; set; }
    }
}
