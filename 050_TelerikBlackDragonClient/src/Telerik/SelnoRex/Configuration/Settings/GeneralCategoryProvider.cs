/*
 * Exported provider that yields a single configuration category named "General" with priority 100.
 * The iterator builds a new descriptor each time its result is enumerated.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.SelnoRex.Configuration.Settings
{
    [IdentifiableExport(typeof(ICategoryDescriptorsProvider), Identifier = "GeneralCategoryProvider")]
    internal class GeneralCategoryProvider : ICategoryDescriptorsProvider
    {
        public IEnumerable<IConfigurationCategoryDescriptor> GetCategoryDescriptors()
        {
            yield return new ConfigurationCategoryDescriptor()
            {
                Category = "General",
                Priority = 100
            };
        }
    }
}
