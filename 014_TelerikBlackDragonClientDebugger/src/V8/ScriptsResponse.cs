/*
 * Scripts reply. Its converter builds it from a bare array, so it has no JSON property names.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    [JsonConverter(typeof(ScriptsConverter))]
    internal class ScriptsResponse
    {
        public IEnumerable<ScriptDescriptor> Scripts { get; set; }
    }
}
