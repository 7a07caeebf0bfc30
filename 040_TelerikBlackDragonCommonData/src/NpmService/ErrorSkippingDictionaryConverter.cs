/*
 * Reads a JSON object into a dictionary of TValue and drops entries that fail to convert, rather
 * than failing the whole read. Each value is first read as a loose object, written back to JSON
 * text and deserialized again as TValue. A failure leaves the value null, and null entries are
 * filtered out. Writing uses the serializer's default handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Common.Data.NpmService
{
    public class ErrorSkippingDictionaryConverter<TKey, TValue> : JsonConverter where TValue : class
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(IDictionary<TKey, TValue>).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The loose first pass lets a malformed entry get through here and fail only in its
            // own conversion below.
            var kvpCollection = (IDictionary<TKey, object>)serializer.Deserialize(reader, typeof(IDictionary<TKey, object>));
            return kvpCollection.Select(kvp =>
            {
                TValue convertedValue = default(TValue);
                try
                {
                    convertedValue = JsonConvert.DeserializeObject<TValue>(JsonConvert.SerializeObject(kvp.Value));
                }
                catch
                {
                    //do nothing 
                }

                return new KeyValuePair<TKey, TValue>(kvp.Key, convertedValue);
            }).Where(kvp => kvp.Value != null).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
