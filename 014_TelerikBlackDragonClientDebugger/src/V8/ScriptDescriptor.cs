/*
 * Describes one script reported by V8: its numeric id, its name, its line and column offsets, its
 * line count and its source length, as a kind of content descriptor.
 */
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    internal class ScriptDescriptor : ContentDescriptor
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("lineOffset")]
        public int LineOffset { get; set; }

        [JsonProperty("columnOffset")]
        public int ColumnOffset { get; set; }

        [JsonProperty("lineCount")]
        public int LineCount { get; set; }

        [JsonProperty("sourceLength")]
        public int SourceLength { get; set; }
    }
}
