/*
 * A named variable, whose value is held as an object reference rather than the value itself.
 */
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    internal class VariableReference
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("value")]
        public ObjectReference Value { get; set; }
    }
}
