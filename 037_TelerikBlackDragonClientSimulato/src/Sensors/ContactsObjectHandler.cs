/*
 * Handles the Cordova contacts object actions remove and save. Each parses the JSON argument
 * array, calls the imported contacts service, and reports through CallbackInvocator.Execute with
 * error code 0.
 */
using System.ComponentModel.Composition;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telerik.BlackDragon.Client.Simulator.Sensors.ContactsObjects;
using Telerik.BlackDragon.Client.Simulator.Service;

namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    [Export]
    public class ContactsObjectHandler
    {
        [Import]
        public IContactsService ContactsService { get; set; }

        [CordovaMethod("remove")]
        public void Remove(CallbackInvocator invocator, string arguments)
        {
            invocator.Execute(() =>
            {
                // Malformed JSON or an empty array throws here, which Execute turns into an error
                // callback with code 0 before rethrowing.
                JArray jsonArguments = JArray.Parse(arguments);
                string contactId = jsonArguments[0].ToString();
                
                this.ContactsService.Remove(contactId);

                // Returning null makes the success callback carry a null message.
                return null;
            }, 0);
        }

        [CordovaMethod("save")]
        public void Save(CallbackInvocator invocator, string arguments)
        {
            invocator.Execute(() =>
            {
                JArray jsonArguments = JArray.Parse(arguments);
                // The first element is rendered back to text and reparsed as an object, then
                // mapped onto Contact through its JsonProperty names.
                var contactObject = JObject.Parse(jsonArguments[0].ToString());

                var contact = contactObject.ToObject<Contact>();
                string errorMessage = string.Empty;
                
                bool operationSucceeded = this.ContactsService.TrySave(contact, out errorMessage);
                if (!operationSucceeded)
                {
                    // Throwing CordovaErrorException makes Execute send the service's message to
                    // the error callback instead of the numeric code, without rethrowing.
                    throw new CordovaErrorException(errorMessage);
                }

                // The contact as it stands after TrySave goes back to the success callback.
                return contact;
            }, 0);
        }
    }
}
