/*
 * Describes a configuration page: its keys, name, parent, category, priority and handled settings.
 * CreatePage calls the factory passed to the constructor on every call, and returns null when the
 * parameterless constructor was used, unless a subclass overrides CreatePage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Common;

namespace Telerik.BlackDragon.Client.UI.Settings
{
    public class ConfigurationPageDescriptor : IConfigurationPageDescriptor
    {
        private readonly Func<IConfigurationPage> createPageFunc;

        public ConfigurationPageDescriptor()
        {
        }

        public ConfigurationPageDescriptor(Func<IConfigurationPage> createPageFunc)
        {
            Argument.MustNotBeNull(createPageFunc, "createPageFunc");
            this.createPageFunc = createPageFunc;
        }

        public string PageKey { get; set; }

        public string PageName { get; set; }

        public string ParentPageKey { get; set; }

        public string Category { get; set; }

        public bool IsDefault { get; set; }

        public virtual IConfigurationPage CreatePage()
        {
            // A descriptor built without a factory yields no page. The returned value is whatever
            // the factory returns, fresh or shared.
            if (createPageFunc != null)
            {
                return this.createPageFunc();
            }

            return null;
        }

        public IEnumerable<string> HanledSettingKeys { get; set; }

        public int PagePriority { get; set; }
    }
}
