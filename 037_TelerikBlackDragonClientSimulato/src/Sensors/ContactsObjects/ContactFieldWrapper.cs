/*
 * Binds one JSON property name to a reflected field of a particular contacts object, so Field
 * reads and writes that object's field by name. ContactsObjectBase.GetFields produces these, and
 * Contact uses them to null out fields.
 */
using System.Reflection;
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.ContactsObjects
{
    public class ContactFieldWrapper
    {
        private readonly FieldInfo fieldInfo;
        private readonly ISearchableContactsObject instance;

        public string JsonPropertyName { get; private set; }

        public object Field
        {
            get { return this.fieldInfo.GetValue(this.instance); }
            set { this.fieldInfo.SetValue(this.instance, value); }
        }

        public ContactFieldWrapper(string jsonPropertyName, FieldInfo fieldInfo, ISearchableContactsObject instance)
        {
            this.JsonPropertyName = jsonPropertyName;
            this.fieldInfo = fieldInfo;
            this.instance = instance;
        }
    }
}
