/*
 * The serialized form of the stored contact list together with the last assigned id; CreateEmpty
 * gives an empty sequence and a LastId of 0.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.ContactsObjects
{
    public class ContactsDatabase
    {
        [JsonProperty("contacts")]
        public IEnumerable<Contact> Contacts;

        [JsonProperty("lastid")]
        public int LastId;

        public static ContactsDatabase CreateEmpty()
        {
            return new ContactsDatabase { Contacts = Enumerable.Empty<Contact>() };
        }
    }
}
