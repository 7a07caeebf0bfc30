/*
 * A plain settable holder for a settings category name and its priority.
 */
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.UI.Settings
{
    public class ConfigurationCategoryDescriptor : IConfigurationCategoryDescriptor
    {
        public string Category
        {
            get;
            set;
        }

        public int Priority
        {
            get;
            set;
        }
    }
}
