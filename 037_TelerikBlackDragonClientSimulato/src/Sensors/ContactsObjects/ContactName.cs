/*
 * Holds the parts of a contact's name under their Cordova JSON names; searching a contact's name
 * field matches when any of these strings contains the filter.
 */
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.ContactsObjects
{
    public class ContactName : ContactsObjectBase
    {
        [JsonProperty("formatted")]
        public string Formatted;

        [JsonProperty("familyName")]
        public string FamilyName;

        [JsonProperty("givenName")]
        public string GivenName;

        [JsonProperty("middleName")]
        public string MiddleName;

        [JsonProperty("honorificPrefix")]
        public string HonorificPrefix;

        [JsonProperty("honorificSuffix")]
        public string HonorificSuffix;
    }
}
