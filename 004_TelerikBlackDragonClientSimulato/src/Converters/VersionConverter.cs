/*
 * Reads a System.Version from a JSON object of integer Major, Minor, Build and Revision fields by
 * rebuilding the dotted version string and parsing it, while writing is handed to the serializer's
 * default handling.
 */
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.Simulator.Converters
{
    public class VersionConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            var versionDictionary = serializer.Deserialize<Dictionary<string, int>>(reader);

            // Major and Minor are required: if either key is missing, the dictionary indexer
            // throws KeyNotFoundException.
            var version = new StringBuilder(string.Format("{0}.{1}", versionDictionary["Major"], versionDictionary["Minor"]));
            // A value of -1 marks an unset part, and Revision is checked only after Build was
            // appended, so {Major:1, Minor:2, Build:3, Revision:-1} yields 1.2.3.
            if (versionDictionary.ContainsKey("Build") && versionDictionary["Build"] != -1)
            {
                version.AppendFormat(".{0}", versionDictionary["Build"]);
                if (versionDictionary.ContainsKey("Revision") && versionDictionary["Revision"] != -1)
                {
                    version.AppendFormat(".{0}", versionDictionary["Revision"]);
                }
            }

            return new System.Version(version.ToString());
        }

        public override bool CanConvert(System.Type objectType)
        {
            return objectType == typeof(System.Version);
        }
    }
}
