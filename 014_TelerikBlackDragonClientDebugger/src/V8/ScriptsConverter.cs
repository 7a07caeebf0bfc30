/*
 * Reads a scripts reply whose body is a bare JSON array and wraps it as ScriptsResponse.Scripts.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class ScriptsConverter : ReaderConverter<ScriptsResponse>
    {
        public override object ReadJson(JsonReader reader, Type type, object value, JsonSerializer serializer)
        {
            var scripts = new List<ScriptDescriptor>();
            // Populate on a list appends each array element as a ScriptDescriptor. An empty array
            // gives an empty Scripts.
            serializer.Populate(reader, scripts);
            return new ScriptsResponse { Scripts = scripts.ToArray() };
        }
    }
}
