/*
 * Reads a platform map whose values are either a version string or an object with a version
 * property, and removes "tns-" from each key. For example {"tns-android": {"version": "2.0.0"}}
 * becomes {"android": "2.0.0"}.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Common.Data.NpmService
{
    public class LegacyTnsPlatformsDictionaryConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(IDictionary<string,string>).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var kvpCollection = (IDictionary<string, dynamic>)serializer.Deserialize(reader, typeof(IDictionary<string, object>));
            // Replace removes every "tns-" in the key, not only a leading one; non-string values
            // are read through a dynamic version member.
            return kvpCollection.ToDictionary(kvp => kvp.Key.Replace("tns-", string.Empty), kvp => (string)(kvp.Value.GetType() != typeof(string) ? kvp.Value.version : kvp.Value));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
