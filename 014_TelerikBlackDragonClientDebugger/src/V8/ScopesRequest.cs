/*
 * Request body carrying a single value, serialized as "number".
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    using Newtonsoft.Json;

    internal class ScopesRequest
    {
        [JsonProperty("number")]
        public int Number { get; set; }
    }
}
