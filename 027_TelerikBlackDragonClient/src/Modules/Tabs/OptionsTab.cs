/*
 * Options tab definition that uses its identifier as both the base identifier and the displayed
 * Text, and holds a fixed category name and priority set once in the constructor.
 */
using Telerik.BlackDragon.Client.UI.Tabs;

namespace Telerik.BlackDragon.Client.Modules.Tabs
{
    internal class OptionsTab : TabDefinition
    {
        private readonly string category;
        private readonly int priority;

        public string Category
        {
            get { return this.category; }
        }

        public int Priority
        {
            get { return this.priority; }
        }

        public OptionsTab(string identifier, string category, int priority)
            : base(identifier)
        {
            this.Text = identifier;
            this.category = category;
            this.priority = priority;
        }
    }
}
