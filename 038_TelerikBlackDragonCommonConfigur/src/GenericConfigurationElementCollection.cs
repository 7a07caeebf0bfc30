/*
 * Shared plumbing for the typed collections. A subclass names its single accepted child element
 * and picks its key. This base creates T instances during parsing, casts elements to T for keying,
 * and reports the collection as writable.
 */
using System.Configuration;

namespace Telerik.BlackDragon.Common.Configuration
{   
    public abstract class GenericConfigurationElementCollection<T> :
        ConfigurationElementCollection where T : ConfigurationElement, new()
    {        
        public override ConfigurationElementCollectionType CollectionType
        {
            // A basic map lets items appear directly as named child elements, without add, remove
            // or clear tags.
            get { return ConfigurationElementCollectionType.BasicMapAlternate; }
        }

        protected override string ElementName
        {
            get { return this.AllowedProviderPropertyName; }
        }

        public override bool IsReadOnly()
        {
            return false;
        }

        protected override bool IsElementName(string elementName)
        {
            return elementName == this.AllowedProviderPropertyName;
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The cast holds because CreateNewElement is the source of items, so each has runtime
            // type T.
            return this.GetElementKey((T)element);
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new T();
        }

        protected abstract string AllowedProviderPropertyName { get; }

        protected abstract object GetElementKey(T element);
    }   
}
