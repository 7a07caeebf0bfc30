/*
 * Contributes one settings page to the settings UI: it is keyed EmulatorSettings, named Emulators
 * and placed in the General category. The settings UI finds this provider through its identifiable
 * export.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.BlackDragon.Client.Mobile.Settings
{
    [IdentifiableExport(typeof(ISettingDescriptorsProvider), Identifier = "EmulatorsSettingsProvider")]
    public class EmulatorsSettingsProvider : ISettingDescriptorsProvider
    {
        #region Implementation of ISettingDescriptorsProvider
        public IEnumerable<IConfigurationPageDescriptor> GetPageDescriptors()
        {
            // The iterator yields exactly one descriptor, created only when the caller enumerates
            // the sequence. Its PagePriority is 400.
            yield return new ConfigurationPageDescriptor
            {
                PageKey = "EmulatorSettings",
				PageName = "Emulators",
                Category = "General",
                PagePriority = 400
            };
        }
        #endregion
    }
}
