/*
 * Adds a Mobile category with priority 200 to the settings UI through an identifiable export. The
 * class is not public, but MEF still discovers it through the attribute.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.SelnoRex.Mobile.Settings
{
    [IdentifiableExport(typeof(ICategoryDescriptorsProvider), Identifier = "MobileCategoryProvider")]
    class MobileCategoryProvider : ICategoryDescriptorsProvider
    {
        #region Implementation of ICategoryDescriptorsProvider

        public IEnumerable<IConfigurationCategoryDescriptor> GetCategoryDescriptors()
        {
            // The Category string here is the same one the iOS and Android page descriptors in
            // MobileSettingsProvider use.
            yield return new ConfigurationCategoryDescriptor
            {
                Category = "Mobile",
                Priority = 200
            };
        }

        #endregion
    }
}
