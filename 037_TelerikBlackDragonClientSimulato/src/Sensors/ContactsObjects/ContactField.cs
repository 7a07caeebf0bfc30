/*
 * Holds one typed value of a contact, such as a phone number or email; Value is what the
 * empty-entry cleanup checks.
 */
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.ContactsObjects
{
    public class ContactField : ContactsObjectBase
    {
        [JsonProperty("type")]
        public string Type;

        [JsonProperty("value")]
        public string Value;

        [JsonProperty("pref")]
        public bool Preferred;
    }
}
