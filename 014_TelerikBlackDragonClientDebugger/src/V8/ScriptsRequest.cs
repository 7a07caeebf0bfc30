/*
 * Query for scripts by type, by specific ids or by a filter string, optionally including their
 * source.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    internal class ScriptsRequest
    {
        /// <summary>
        /// No string converter is attached, so the value is written in Json.NET's default enum
        /// form, a number.
        /// </summary>
        [JsonProperty("types")]
        public ScriptType ScriptTypes { get; set; }

        [JsonProperty("ids")]
        public IEnumerable<int> ScriptIds { get; set; }

        [JsonProperty("includeSource")]
        public bool IncludeSource { get; set; }

        [JsonProperty("filter")]
        public string Filter { get; set; }
    }
}
