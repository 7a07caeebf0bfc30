/*
 * Supplies settings category descriptors, each of which has a category name and a priority.
 */
namespace Telerik.BlackDragon.Client.UI.Settings
{
    using System.Collections.Generic;

    public interface ICategoryDescriptorsProvider
    {
        IEnumerable<IConfigurationCategoryDescriptor> GetCategoryDescriptors();
    }
}
