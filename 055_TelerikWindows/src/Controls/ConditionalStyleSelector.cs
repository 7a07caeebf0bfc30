using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// <see cref="StyleSelector"/> implementation based on <see cref="StyleRule"/>.
    /// </summary>
    [ContentProperty("Rules")]
    public class ConditionalStyleSelector : StyleSelector
    {
        /// <summary>
        /// Gets the collection of <see cref="StyleRule"/>.
        /// </summary>
        public RuleCollection<StyleRule> Rules
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConditionalStyleSelector"/> class.
        /// </summary>
        public ConditionalStyleSelector()
        {
            this.Rules = new RuleCollection<StyleRule>();
        }

        #region Methods

        /// <summary>
        /// When overridden in a derived class, returns a <see cref="Style"/> based on custom logic.
        /// In order to inherit from this class, derived class must override the 
        /// <see cref="StyleSelector.SelectStyle(object,DependencyObject)"/> method.
        /// </summary>
        /// <param name="item">The content.</param>
        /// <param name="container">The element to which the style will be applied.</param>
        /// <returns>Returns an application-specific style to apply.</returns>
        public override Style SelectStyle(object item, DependencyObject container)
        {
            // Rules are checked in order on the calling thread; the style of the first matching
            // rule is returned, and base is only used when
            // none matches or the item is null.
            IEnumerable<StyleRule> rules = this.Rules;
            rules = rules.AsEnumerable();
            var style = rules.FirstOrDefault(rule => rule.IsRuleSatisfiedForItem(item));

            if (style != null)
            {
                return style.Style;
            }
            else
            {
                return base.SelectStyle(item, container);
            }
        }

        #endregion

        /// <summary>
        /// Holds a Rules dependency property registered on this helper type instead of the
        /// selector, which is not a DependencyObject.
        /// </summary>
        internal class DependencyObjectHelper : DependencyObject
        {
            /// <summary>
            /// Identifies the <see cref="Rules"/> dependency property.
            /// </summary>
            public static readonly DependencyProperty RulesProperty = DependencyProperty.Register( "Rules", typeof(RuleCollection<StyleRule>), typeof(DependencyObjectHelper), new PropertyMetadata( null ) );
        }
    }
}
