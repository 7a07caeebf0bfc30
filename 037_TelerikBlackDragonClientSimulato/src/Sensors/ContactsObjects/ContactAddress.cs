/*
 * Holds one Cordova contact address under its Cordova JSON names. In a search only its non-empty
 * string fields can match, since the bool Preferred is neither text nor searchable.
 */
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.ContactsObjects
{
    public class ContactAddress : ContactsObjectBase
    {
        [JsonProperty("pref")]
        public bool Preferred;

        [JsonProperty("type")]
        public string Type;

        [JsonProperty("formatted")]
        public string Formatted;

        [JsonProperty("streetAddress")]
        public string StreetAddress;

        [JsonProperty("locality")]
        public string Locality;

        [JsonProperty("region")]
        public string Region;

        [JsonProperty("postalCode")]
        public string PostalCode;

        [JsonProperty("country")]
        public string Country;
    }
}
