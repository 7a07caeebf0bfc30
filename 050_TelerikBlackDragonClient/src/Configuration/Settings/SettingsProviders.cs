/*
 * Two MEF-exported providers each add one settings page under the "General" category, Logging and
 * TypeScript. Each yields a single page descriptor whose view is built from an imported export
 * factory only when the descriptor invokes its lambda.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.Logging.Views;
using Telerik.BlackDragon.Client.TypeScript.Views;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.BlackDragon.Client.Configuration.Settings
{
    /// <summary>
    /// The identifier tells this provider apart from the other ISettingDescriptorsProvider exports.
    /// </summary>
    [IdentifiableExport(typeof(ISettingDescriptorsProvider), Identifier = "LoggingSettingsProvider")]
    public class LoggingSettingsProvider : ISettingDescriptorsProvider
    {
        /// <summary>
        /// MEF sets this before GetPageDescriptors can use it.
        /// </summary>
        [Import]
        public ExportFactory<LoggingSettingsView> LoggingSettingsViewFactory { get; set; }


        public IEnumerable<IConfigurationPageDescriptor> GetPageDescriptors()
        {
            // The lambda puts off building the view, and each CreateExport call makes a new
            // LoggingSettingsView.
            yield return new ConfigurationPageDescriptor(() => LoggingSettingsViewFactory.CreateExport().Value)
            {
                PageKey = "Logging",
                PageName = "Logging",
                Category = "General",
                PagePriority = 50
            };
        }
    }

    /// <summary>
    /// Same shape as the logging provider, but with its own key, name and priority of 70.
    /// </summary>
    [IdentifiableExport(typeof(ISettingDescriptorsProvider), Identifier = "TypeScriptSettingsProvider")]
    public class TypeScriptSettingsProvider : ISettingDescriptorsProvider
    {
        [Import]
        public ExportFactory<TypeScriptSettingsView> TypeScriptSettingsViewFactory { get; set; }


        public IEnumerable<IConfigurationPageDescriptor> GetPageDescriptors()
        {
            // Each time the descriptor invokes this lambda, a new TypeScriptSettingsView is
            // created.
            yield return new ConfigurationPageDescriptor(() => TypeScriptSettingsViewFactory.CreateExport().Value)
            {
                PageKey = "TypeScriptSettings",
                PageName = "TypeScript",
                Category = "General",
                PagePriority = 70
            };
        }
    }
}
