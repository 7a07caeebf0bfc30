/*
 * Base for rules that test an item against a condition expression. Setting Condition rebuilds a
 * per-type function cache from it, and IsRuleSatisfiedForItem asks that cache for a function
 * matching the item's runtime type and then calls it.
 */
using System.Linq.Expressions;
using System.Windows;
using Telerik.Windows.Data;
using Expression = System.Linq.Expressions.Expression;
using Telerik.Windows.Data.Expressions;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Base class for conditional rules.
    /// </summary>
    public abstract class RuleBase : DependencyObject
    {
        /// <summary>
        /// Null until Condition is first set; replaced, not updated, on every change.
        /// </summary>
        private FuncCache<bool> predicatesCache;

        /// <summary>
        /// Identifies the Condition dependency property. 
        /// </summary>
        public static readonly DependencyProperty ConditionProperty =
            DependencyProperty.Register("Condition", typeof(Expression), typeof(RuleBase), new PropertyMetadata(OnConditionChanged));

        /// <summary>
        /// Gets or sets the bool expression operating on the item.
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(ExpressionTypeConverter))]
        public Expression Condition
        {
            get
            {
                return (Expression)GetValue(ConditionProperty);
            }
            set
            {
                SetValue(ConditionProperty, value);
            }
        }

        internal bool IsRuleSatisfiedForItem(object item)
        {
            // Returns false for a null item, for a rule whose Condition was never set, and for an
            // item type the cache yields no function for; only the cached function's own result
            // can make it true.
            if (item != null && this.predicatesCache != null)
            {
                var itemType = item.GetType();
                var itemConditionFunc = this.predicatesCache.GetFunc(itemType);

                var result = false;
                if (itemConditionFunc != null)
                {
                    result = itemConditionFunc(item);
                }

                return result;
            }

            return false;
        }

        private static void OnConditionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var rule = (RuleBase)sender;
            rule.OnConditionChanged();
        }

        private void OnConditionChanged()
        {
            this.predicatesCache = new FuncCache<bool>(this.Condition);
        }
    }
}
