/*
 * Schema description of the values an attribute allows, read from JSON by AttributeValueConverter.
 * The JSON form is a string array: the first item is the validator type and the remaining items
 * are the allowed values. A BooleanValidator type ignores the remaining items and gets the fixed
 * values True and False. The completion source filters EnumValues to offer value completions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft;

namespace Telerik.BlackDragon.Client.Intellisense.Schema
{
    [JsonConverter(typeof(AttributeValueConverter))]
    public class AttributeValue
    {
        public string Type { get; private set; }

        public IEnumerable<string> EnumValues { get; private set; }

        public AttributeValue(string type, IEnumerable<string> enumValues)
        {
            Type = type;
            EnumValues = enumValues;
        }
    }

    internal class AttributeValueConverter : JsonConverter
    {
        private const string BooleanValueType = "BooleanValidator";

        public override bool CanConvert(Type objectType)
        {
            return typeof(AttributeValue).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var values = serializer.Deserialize<IList<string>>(reader);
            var type = values[0];
            // ["BooleanValidator"] yields True and False; ["SomeType", "Left", "Right"] yields
            // Left and Right.
            var enumValues = type == BooleanValueType ? new string[] { "True", "False" } : values.Skip(1);
            var result = new AttributeValue(type, enumValues);
            return result;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var model = (AttributeValue)value;
            serializer.Serialize(writer, model);
        }
    }
}
