/*
 * Exposes a Contacts service whose only built-in action, "search", parses a JSON arguments array
 * and passes it to the imported contacts service. After composition, OnImportsSatisfied registers
 * the imported object handler's methods alongside "search".
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;
	using Telerik.BlackDragon.Client.Simulator.Sensors.ContactsObjects;
	using Telerik.BlackDragon.Client.Simulator.Service;

	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	public class ContactsSensor : SimulatorSensorBase, IPartImportsSatisfiedNotification
	{
		private const string SensorServiceName = "Contacts";
	
		private const string FindMethodName = "search";
		
		[Import]
		internal ContactsObjectHandler ContactsObjectHandler { get; set; }

		[Import]
		public IContactsService ContactsService { get; set; }

		public override string ServiceName
		{
			get
			{
				return SensorServiceName;
			}
		}
		
		public ContactsSensor()
		{
			// Assigns a new table instead of adding to the base one, so only "search" exists until
			// PopulateMethods adds the handler's entries.
			this.methods = new Dictionary<string, Action<CallbackInvocator, string>>()
			               {
							   { FindMethodName, this.FindContacts },
			               };
		}
		
		public void OnImportsSatisfied()
		{
			this.PopulateMethods(new ContactsObjectHandler[] { this.ContactsObjectHandler });
		}
		
		private void FindContacts(CallbackInvocator invocator, string arguments)
		{
			invocator.Execute<object>(
			    () =>
			    {
				    // Element 0 holds the field names and element 1 the find options. An empty
				    // field list, as in [[], {...}], fails with InvalidArgument before the options
				    // are read.
				    var parsed = JArray.Parse(arguments);
				    var fieldNames = parsed[0].Select(f => f.ToString());
				    if (!fieldNames.Any())
				    {
					    throw new CordovaErrorException(ContactsErrorCode.InvalidArgument);
				    }
				    
				    var options = JsonConvert.DeserializeObject<ContactsFindOptions>(parsed[1].ToString());
				    return this.ContactsService.Find(fieldNames, options);
			    });
		
		}
	}
}
