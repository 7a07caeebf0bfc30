/*
 * Arguments for clearing a breakpoint over the V8 debugger protocol; the number is written under
 * the JSON key breakpoint.
 */
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    // http://code.google.com/p/v8/wiki/DebuggerProtocol#Clear_breakpoint
    internal class ClearBreakpointRequest
    {
        [JsonProperty("breakpoint")]
        public int BreakpointId { get; set; }
    }
}
