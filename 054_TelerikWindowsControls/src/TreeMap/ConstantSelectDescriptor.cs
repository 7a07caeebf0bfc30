using System.Linq.Expressions;
using System.Windows;
using Expression = System.Linq.Expressions.Expression;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// A <see cref="TypedSelectDescriptor"/> which provides the means to select with a constant value.
    /// </summary>
    public class ConstantSelectDescriptor : TypedSelectDescriptor
    {
        private object constantValue;

        /// <summary>
        /// Gets or sets the constant value.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the constant value.")]
        public object ConstantValue
        {
            get
            {
                return this.constantValue;
            }

            set
            {
                // Reference comparison, so boxed values that are equal but are different objects
                // still count as a change.
                if (this.constantValue == value)
                {
                    return;
                }

                this.constantValue = value;
                // The change is raised under the name "Constant", not "ConstantValue".
                this.OnPropertyChanged("Constant");
            }
        }

        /// <summary>
        /// Returns the expression which selects with the provided instance.
        /// </summary>
        /// <param name="instance">The instance to select from.</param>
        /// <returns>A constant expression.</returns>
        public override Expression CreateSelectExpression(Expression instance)
        {
            // Ignores the instance: every item projects the same value.
            return Expression.Constant(this.ConstantValue);
        }
    }
}
