using System.Linq.Expressions;
using System.Windows;
using System.Windows.Markup;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a binding rule for <see cref="DataTemplate"/>.
    /// </summary>
    [ContentProperty("Template")]
    public class DataTemplateRule : RuleBase
    {
        /// <summary>
        /// Identifies the Template dependency property. 
        /// </summary>
        public static readonly DependencyProperty TemplateProperty =
            DependencyProperty.Register("Template", typeof(DataTemplate), typeof(DataTemplateRule), null);

        /// <summary>
        /// Gets or sets the <see cref="DataTemplate"/> used when item satisfies the <see cref="RuleBase.Condition"/>.
        /// </summary>
        public DataTemplate Template
        {
            // The template the selector returns when this rule is the first whose condition the
            // item satisfies.
            get
            {
                return (DataTemplate)GetValue(TemplateProperty);
            }
            set
            {
                SetValue(TemplateProperty, value);
            }
        }
    }
}
