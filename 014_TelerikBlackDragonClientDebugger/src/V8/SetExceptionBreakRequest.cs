/*
 * Arguments for setting the V8 exception-break state: which exceptions to break on, written as the
 * enum name, and whether breaking on them is on.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    // http://code.google.com/p/v8/wiki/DebuggerProtocol#Set_exception_break_state
    internal class SetExceptionBreakRequest
    {
        [JsonProperty("type")]
        [JsonConverter(typeof(StringEnumConverter))]
        public ExceptionType ExceptionType { get; set; }

        [JsonProperty("enabled")]
        public bool IsEnabled { get; set; }
    }
}
