namespace Telerik.BlackDragon.Common.Helpers
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Reads and writes Version values as JSON strings such as "1.2.3".
    /// </summary>
    public class VersionJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Version);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            // Invariant conversion turns a number token such as 1.2 into "1.2"; text that is not a
            // version makes Version.Parse throw.
            return Version.Parse(Convert.ToString(reader.Value, System.Globalization.CultureInfo.InvariantCulture));
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writes only the parts that were set: new Version(1, 2) gives "1.2".
            writer.WriteValue(value.ToString());
        }
    }
}
