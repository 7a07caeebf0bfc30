/*
 * Find options sent from the page; Filter stays an empty string when the JSON omits it.
 */
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.ContactsObjects
{
    public class ContactsFindOptions
    {
        [JsonProperty("multiple")]
        public bool Multiple;

        [JsonProperty("filter")]
        public string Filter = string.Empty;
    }
}
