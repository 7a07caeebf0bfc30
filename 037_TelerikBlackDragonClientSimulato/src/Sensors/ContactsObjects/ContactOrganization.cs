/*
 * Holds one organization entry of a contact; as with addresses, only its string fields can match
 * in a search.
 */
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.ContactsObjects
{
    public class ContactOrganization : ContactsObjectBase
    {
        [JsonProperty("pref")]
        public bool Preferred;

        [JsonProperty("type")]
        public string Type;

        [JsonProperty("name")]
        public string Name;

        [JsonProperty("department")]
        public string Department;

        [JsonProperty("title")]
        public string Title;
    }
}
