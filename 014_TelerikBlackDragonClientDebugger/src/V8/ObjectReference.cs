/*
 * Wire form of a pointer to another value: only its handle, sent as "ref".
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    using Newtonsoft.Json;

    internal class ObjectReference
    {
        [JsonProperty("ref")]
        public int Handle { get; set; }
    }
}
