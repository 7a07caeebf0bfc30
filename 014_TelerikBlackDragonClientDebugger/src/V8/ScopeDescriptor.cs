/*
 * One scope of a stack frame: its index, the index of its frame, its kind and a handle to the
 * scope object.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    using Newtonsoft.Json;

    internal class ScopeDescriptor
    {
        [JsonProperty("index")]
        public int Index { get; set; }

        [JsonProperty("frameIndex")]
        public int FrameIndex { get; set; }

        /// <summary>
        /// No converter is attached, so ScopeType is read with Json.NET's default enum handling.
        /// </summary>
        [JsonProperty("type")]
        public ScopeType ScopeType { get; set; }

        [JsonProperty("object")]
        public ObjectReference ScopeObject { get; set; }
    }
}
