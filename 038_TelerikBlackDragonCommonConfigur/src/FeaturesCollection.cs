/*
 * Holds the features of a section, accepting only children named feature and keying each by its
 * name attribute, which FeatureElement does not mark required.
 */
using System.Configuration;

namespace Telerik.BlackDragon.Common.Configuration
{
    [ConfigurationCollection(typeof(FeatureElement))]
    public class FeaturesCollection : GenericConfigurationElementCollection<FeatureElement>
    {        
        protected override string AllowedProviderPropertyName
        {
            get { return "feature"; }
        }

        protected override object GetElementKey(FeatureElement element)
        {
            return element.Name;
        }
    }
}
