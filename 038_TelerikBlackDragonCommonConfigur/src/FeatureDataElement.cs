/*
 * Maps one key/value child element of a feature to typed properties, reading and writing through
 * the base indexer. Key is required, so loading fails when an element omits it.
 */
using System.Configuration;

namespace Telerik.BlackDragon.Common.Configuration
{
    public class FeatureDataElement : ConfigurationElement
    {
        private const string KeyPropertyName = "key";
        private const string ValuePropertyName = "value";

        [ConfigurationProperty(KeyPropertyName, IsRequired = true)]
        public string Key
        {
            get { return (string)this[KeyPropertyName]; }
            set { this[KeyPropertyName] = value; }
        }

        [ConfigurationProperty(ValuePropertyName)]
        public string Value
        {
            get { return (string)this[ValuePropertyName]; }
            set { this[ValuePropertyName] = value; }
        }
    }   
}
