/*
 * Supplies both category descriptors and page descriptors, declaring the same two methods as the
 * separate category and page provider interfaces.
 */
namespace Telerik.BlackDragon.Client.UI.Settings
{
    using System.Collections.Generic;

    public interface IConfigurationDescriptorProvider
    {
        IEnumerable<IConfigurationCategoryDescriptor> GetCategoryDescriptors();

        IEnumerable<IConfigurationPageDescriptor> GetPageDescriptors();
    }
}
