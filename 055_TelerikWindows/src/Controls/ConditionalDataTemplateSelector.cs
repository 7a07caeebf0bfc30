using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// <see cref="DataTemplateSelector"/> implementation based on <see cref="DataTemplateRule"/>.
    /// </summary>
    [ContentProperty("Rules")]
    public class ConditionalDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets the collection of <see cref="DataTemplateRule"/>.
        /// </summary>
        public RuleCollection<DataTemplateRule> Rules
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConditionalDataTemplateSelector"/> class.
        /// </summary>
        public ConditionalDataTemplateSelector()
        {
            this.Rules = new RuleCollection<DataTemplateRule>();
        }

        #region Methods

        /// <summary>
        /// Returns a <see cref="DataTemplate" /> based on custom logic, to inherit from 
        /// this class, derived class must override the <see cref="DataTemplateSelector.SelectTemplate(object,DependencyObject)"/> method.
        /// </summary>
        /// <param name="item">The data content for which to select a template.</param>
        /// <param name="container">The container in which the content will be displayed.</param>
        /// <returns>A <see cref="DataTemplate"/> that is based on the data item and the element in which the item is to be displayed.</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Rules are checked in order on the calling thread; the template of the first matching
            // rule is returned, and base is only used when none matches or the item is null.
            IEnumerable<DataTemplateRule> rules = this.Rules;
            rules = rules.AsEnumerable();
            var template = rules.FirstOrDefault(rule => rule.IsRuleSatisfiedForItem(item));

            if (template != null)
            {
                return template.Template;
            }
            else
            {
                return base.SelectTemplate(item, container);
            }
        }

        #endregion
    }
}
