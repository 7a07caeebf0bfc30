/*
 * Lets a JSON value typed T arrive either as a single value or as an array, in which case the
 * first element is taken. The converter only reads; writing throws NotSupportedException.
 */
namespace Telerik.BlackDragon.Common.Data.NpmService {
    using System;
    using System.Collections.Generic;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class SingleItemArrayConverter<T> : JsonConverter {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            var token = JToken.Load(reader);

            // For example ["MIT", "ISC"] deserializes as "MIT", while a plain "MIT" goes through
            // ToObject unchanged.
            if (token.Type == JTokenType.Array) {
                var multipleItems = token.ToObject<List<T>>();
                return multipleItems[0];
            }

            return token.ToObject<T>();
        }

        /// <summary>
        /// Applies only to exactly T, not to subclasses or nullable forms.
        /// </summary>
        public override bool CanConvert(Type objectType) {
            return objectType == typeof(T);
        }
    }
}
