/*
 * Contributes the iOS and Android property pages to the Mobile settings category. Their
 * descriptors are yielded in that order each time the sequence is enumerated.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.SelnoRex.Mobile.Settings
{
    [IdentifiableExport(typeof(ISettingDescriptorsProvider), Identifier = "MobileSettingsProvider")]
    public class MobileSettingsProvider : ISettingDescriptorsProvider
    {
        #region Implementation of ISettingDescriptorsProvider

        public IEnumerable<IConfigurationPageDescriptor> GetPageDescriptors()
        {

            // The two descriptors differ only in key, name and priority: 200 for iOS and 100 for
            // Android. Any ordering by priority is left to whoever consumes them, not to the yield
            // order.
            yield return new ConfigurationPageDescriptor
            {
                PageKey = "IOS_PROPERTIES",
                PageName = "iOS",
                Category = "Mobile",
                PagePriority = 200
            };

            yield return new ConfigurationPageDescriptor
            {
                PageKey = "ANDROID_PROPERTIES",
                PageName = "Android",
                Category = "Mobile",
                PagePriority = 100,
            };
        }

        #endregion
    }
}
