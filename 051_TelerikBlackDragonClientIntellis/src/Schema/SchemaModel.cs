/*
 * Parsed element schema: the names of top-level elements and a name-keyed table holding every
 * element's Node. SchemaModelConverter reads a JSON object in which the key '!top' holds the list
 * of root element names and every other key is an element name mapped to its Node. The model can
 * only be read from JSON, because the converter's CanWrite is false and its WriteJson throws.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telerik.BlackDragon.Client.Intellisense.Schema
{
    [JsonConverter(typeof(SchemaModelConverter))]
    public class SchemaModel
    {
        public IList<string> RootNodes { get; set; }

        public IDictionary<string, Node> AllNodes { get; private set; }

        public SchemaModel()
        {
            // Both collections start empty, so JSON without a '!top' key leaves RootNodes empty
            // rather than null.
            this.RootNodes = new List<string>();
            this.AllNodes = new Dictionary<string, Node>();
        }
    }

    public class SchemaModelConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(SchemaModel).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The whole object is read first as raw tokens, so each key can be routed either to
            // RootNodes or to AllNodes.
            var nodeNames = serializer.Deserialize<IDictionary<string, JToken>>(reader);

            var model = new SchemaModel();
            foreach (var nodeName in nodeNames)
            {
                if (nodeName.Key == "!top")
                {
                    model.RootNodes = nodeName.Value.ToObject<IList<string>>();
                }
                else
                {
                    model.AllNodes.Add(nodeName.Key, nodeName.Value.ToObject<Node>());
                }
            }

            return model;
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
