/*
 * Describes one feature. It carries name, enabled and description attributes and also acts as a
 * keyed collection of its child data elements. The shared base collection creates these elements
 * as FeatureDataElement instances while parsing.
 */
using System.Configuration;

namespace Telerik.BlackDragon.Common.Configuration
{
    [ConfigurationCollection(typeof(FeatureDataElement))]
    public class FeatureElement : GenericConfigurationElementCollection<FeatureDataElement>
    {
        private const string NamePropertyName = "name";
        private const string EnabledPropertyName = "enabled";
        private const string DescriptionPropertyName = "description";

        [ConfigurationProperty(NamePropertyName)]
        public string Name
        {
            get { return (string)this[NamePropertyName]; }
            set { this[NamePropertyName] = value; }
        }

        [ConfigurationProperty(EnabledPropertyName)]
        public bool Enabled
        {
            // The unboxing cast needs the stored value to be a bool, which the bool-typed property
            // supplies.
            get { return (bool)this[EnabledPropertyName]; }
            set { this[EnabledPropertyName] = value; }
        }

        [ConfigurationProperty(DescriptionPropertyName)]
        public string Description
        {
            get { return (string)this[DescriptionPropertyName]; }
            set { this[DescriptionPropertyName] = value; }
        }

        protected override string AllowedProviderPropertyName
        {
            // Only child elements named data are parsed as items; the base collection uses this as
            // both ElementName and the IsElementName check.
            get { return "data"; }
        }

        /// <summary>
        /// Data items are identified by their required key attribute.
        /// </summary>
        protected override object GetElementKey(FeatureDataElement element)
        {
            return element.Key;
        }
    }   
}
