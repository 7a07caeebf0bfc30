/*
 * Request body naming one scope by its number and the number of its frame.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    using Newtonsoft.Json;

    internal class ScopeRequest
    {
        [JsonProperty("number")]
        public int Number { get; set; }

        [JsonProperty("frameNumber")]
        public int FrameNumber { get; set; }
    }
}
