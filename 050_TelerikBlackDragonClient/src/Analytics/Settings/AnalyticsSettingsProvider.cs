/*
 * Contributes one settings page to the configuration dialog: the telemetry page, filed under
 * General with priority 700. The page's view is not built here; the descriptor holds a delegate
 * that asks the imported factory for a new AnalyticsView export each time the delegate runs.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Analytics.ComponentModel;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.BlackDragon.Client.Analytics.Settings
{
    [IdentifiableExport(typeof(ISettingDescriptorsProvider), Identifier = "AnalyticsSettingsProvider")]
    [AnalyticsCodeDependent(IsAnalyticsDependent = true)]
    class AnalyticsSettingsProvider : ISettingDescriptorsProvider
    {
        [Import]
        public ExportFactory<AnalyticsView> AnalyticsViewFactory { get; set; }

        public IEnumerable<IConfigurationPageDescriptor> GetPageDescriptors()
        {
            yield return new ConfigurationPageDescriptor(() => AnalyticsViewFactory.CreateExport().Value)
            {
                PageKey = "AnalytcsSettings",
                PageName = "Application Telemetry",
                Category = "General",
                PagePriority = 700
            };
        }
    }
}
