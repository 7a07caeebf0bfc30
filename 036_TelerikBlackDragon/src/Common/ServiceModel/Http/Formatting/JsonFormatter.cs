/*
 * Sets up JSON formatting so that null properties are left out when writing, unknown JSON members
 * are ignored when reading, and enums are handled as names.
 */
namespace Telerik.BlackDragon.Common.ServiceModel.Http.Formatting
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public class JsonFormatter : System.Net.Http.Formatting.JsonMediaTypeFormatter
    {
        public JsonFormatter()
        {
            this.SerializerSettings.NullValueHandling = NullValueHandling.Ignore;
            this.SerializerSettings.MissingMemberHandling = MissingMemberHandling.Ignore;
            // An enum value is written as its name, such as "Active" rather than 1, and names are
            // accepted when reading.
            this.SerializerSettings.Converters.Add(new StringEnumConverter());
        }
    }
}
