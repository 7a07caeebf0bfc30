using System.Linq.Expressions;
using System.Windows;
using System.Windows.Markup;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a binding rule for <see cref="System.Windows.Style"/>.
    /// </summary>
    [ContentProperty("Style")]
    public class StyleRule : RuleBase
    {
        /// <summary>
        /// Identifies the Style dependency property. 
        /// </summary>
        public static readonly DependencyProperty StyleProperty =
            DependencyProperty.Register("Style", typeof(Style), typeof(StyleRule), null);

        /// <summary>
        /// Gets or sets the <see cref="Style"/> used when item satisfies the <see cref="RuleBase.Condition"/>.
        /// </summary>
        public Style Style
        {
            // The style the selector returns when this rule is the first whose condition the item
            // satisfies.
            get
            {
                return (Style)GetValue(StyleProperty);
            }
            set
            {
                SetValue(StyleProperty, value);
            }
        }
    }
}
