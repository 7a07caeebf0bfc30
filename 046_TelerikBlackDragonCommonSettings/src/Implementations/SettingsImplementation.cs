/*
 * Holds settings in two dictionaries that nothing here keeps in step: values are found only by the
 * exact type they were stored under, unknown elements by name. Clone and OverwriteSettings copy
 * entries, not the value objects, so a clone shares each object with its source.
 */
namespace Telerik.BlackDragon.Common.Settings.Implementations
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Settings held in memory: known values keyed by their type, stored data of types not registered yet keyed by
    /// element name.
    /// </summary>
    public class SettingsImplementation : ISettings
    {
        private readonly Dictionary<Type, object> values = new Dictionary<Type, object>();

        private readonly Dictionary<string, object> unknownObjects = new Dictionary<string, object>();

        public object Get(Type type)
        {
            object value;
            // There is no lookup by base type or interface, so a value set under a derived type is
            // not found by its base type, and a missing type gives null.
            return this.values.TryGetValue(type, out value) ? value : null;
        }

        public T Get<T>()
        {
            return (T)this.Get(typeof(T));
        }

        public IEnumerable<T> GetAssignableFrom<T>()
        {
            // Filters on each value's runtime type, not on its key. The array is a snapshot, so a
            // later Set does not change what the caller enumerates.
            return this.values.Values.OfType<T>().ToArray();
        }

        public void Set(Type type, object value)
        {
            this.values[type] = value;
        }

        public bool Contains(Type type)
        {
            return this.values.ContainsKey(type);
        }

        public void SetUnknown<T>(string elementName, T element)
        {
            this.unknownObjects[elementName] = element;
        }

        public void RemoveUnknown(string elementName)
        {
            this.unknownObjects.Remove(elementName);
        }

        public IEnumerable<KeyValuePair<string, object>> GetAllUnknownObjects()
        {
            return this.unknownObjects.ToArray();
        }

        public ISettings Clone()
        {
            var clone = new SettingsImplementation();
            // Known values go in through the clone's Set; unknown elements are then copied by
            // name.
            this.OverwriteSettings(clone);
            foreach (var unknownObject in this.unknownObjects)
            {
                clone.SetUnknown(unknownObject.Key, unknownObject.Value);
            }

            return clone;
        }

        /// <summary>
        /// Writes every known value of this instance into the given settings.
        /// </summary>
        public void OverwriteSettings(ISettings settings)
        {
            foreach (var value in this.values)
            {
                settings.Set(value.Key, value.Value);
            }
        }
    }
}
