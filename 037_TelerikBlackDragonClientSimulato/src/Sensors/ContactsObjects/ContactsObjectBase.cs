/*
 * Gives every contacts object reflection-based search. GetFields yields a wrapper for each public
 * instance field that has a JsonProperty attribute. Match checks those fields and recurses into
 * nested searchable objects and collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.ContactsObjects
{
    public abstract class ContactsObjectBase : ISearchableContactsObject
    {
        public bool Match(string filter)
        {
            // The "*" entry selects every field.
            return this.Match(filter, new[] { "*" });
        }

        public bool Match(string filter, IEnumerable<string> searchFields)
        {
            // Nested objects are searched on all their fields, because the recursion uses the
            // one-argument Match. For example, searchFields ["name"] with filter "ann" matches
            // when any part of the name contains ann, ignoring case.
            return
                this.GetFields()
                    .Where(f => searchFields.Contains("*") || searchFields.Contains(f.JsonPropertyName))
                    .Any(f => f.Field != null && this.Match(f.Field, filter));
        }

        private bool Match(object obj, string filter)
        {
            if (obj == null)
            {
                return false;
            }

            var str = obj as string;
            // An empty string falls through and does not match. A non-empty one matches ignoring
            // case, and an empty filter matches any non-empty string.
            if (!string.IsNullOrEmpty(str))
            {
                return str.Contains(filter, StringComparison.OrdinalIgnoreCase);
            }

            // Anything that is neither text nor searchable, such as a bool or a number, never
            // matches.
            var instance = obj as ISearchableContactsObject;
            return instance != null && instance.Match(filter);
        }

        public IEnumerable<ContactFieldWrapper> GetFields()
        {
            // Properties such as Contact.Birthday are not fields, so only the raw fields behind
            // them take part; the wrappers are yielded lazily.
            FieldInfo[] fieldInfos =
                this.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);

            foreach (var fieldInfo in fieldInfos)
            {
                var jsonPropertyAttribute =
                    fieldInfo.GetCustomAttributes(typeof(JsonPropertyAttribute), false)
                        .OfType<JsonPropertyAttribute>().FirstOrDefault();

                if (jsonPropertyAttribute != null)
                {
                    yield return new ContactFieldWrapper(jsonPropertyAttribute.PropertyName, fieldInfo, this);
                }
            }
        }
    }
}
