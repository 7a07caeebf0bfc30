/*
 * Supplies the descriptors of the settings pages.
 */
namespace Telerik.BlackDragon.Client.UI.Settings
{
    using System.Collections.Generic;

    public interface ISettingDescriptorsProvider
    {
        IEnumerable<IConfigurationPageDescriptor> GetPageDescriptors();
    }
}
