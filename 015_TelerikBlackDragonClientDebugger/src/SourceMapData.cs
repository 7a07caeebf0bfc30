/*
 * Shape of a JSON source map after deserialization; the DataMember names tie the JSON members
 * file, version and mappings to these properties.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    [DataContract]
    public class SourceMapData
    {
        [DataMember(Name = "file")]
        public string Name { get; set; }

        [DataMember(Name = "version")]
        public int Version { get; set; }

        [DataMember(Name = "mappings")]
        public string Mappings { get; set; }
    }
}
