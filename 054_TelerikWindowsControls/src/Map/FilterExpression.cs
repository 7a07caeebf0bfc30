using System.Collections.ObjectModel;
using System.Linq;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Provides a base class from which the classes that represent expression filters are derived. 
    /// </summary>
    public abstract class FilterExpressionBase
    {
        /// <summary>
        /// Protected, so only derived types are created. FilterExpression holds a single comparison
        /// and FilterExpressionClause groups several.
        /// </summary>
        protected FilterExpressionBase()
        {
        }
    }

    /// <summary>
    /// Represents a conditional expression.
    /// </summary>
    public class FilterExpression : FilterExpressionBase
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="FilterExpression"/> class.
		/// </summary>
        public FilterExpression()
        {
        }

		/// <summary>
		/// Gets or sets the compare operator.
		/// </summary>
		/// <value>The compare operator.</value>
        public CompareOperator CompareOperator
        {
            get;
            set;
        }

		/// <summary>
		/// Gets or sets the filter value.
		/// </summary>
		/// <value>The filter value.</value>
        public object FilterValue
        {
            get;
            set;
        }

		/// <summary>
		/// Gets or sets the id which uniquely identifies the property.
		/// </summary>
		/// <value>The id of the property which uniquely identifies the property.</value>
        public int PropertyId
        {
			get;
			set;
        }
    }

    /// <summary>
    /// Represents an ordered collection of filter expressions.
    /// </summary>
    public class FilterExpressionClause : FilterExpressionBase
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="FilterExpressionClause"/> class.
		/// </summary>
        public FilterExpressionClause()
        {
            // Created here and exposed with a private setter, so Expressions is never null.
            // Callers add to it rather than replace it.
            Expressions = new FilterExpressionCollection();
        }

		/// <summary>
		/// Gets the a collection of filter expressions.
		/// </summary>
		/// <value>The a collection of filter expressions.</value>
        public FilterExpressionCollection Expressions 
        {
            get;
            private set;
        }

		/// <summary>
		/// Gets or sets the logical operator.
		/// </summary>
		/// <value>The logical operator.</value>
        public LogicalOperator LogicalOperator
        {
            // Combines the entries of Expressions. Those entries are FilterExpressionBase, so a
            // clause can contain further clauses.
            get;
            set;
        }
    }

    /// <summary>
    /// Defines collection of filter expressions.
    /// </summary>
    public class FilterExpressionCollection : ObservableCollection<FilterExpressionBase>
    {
    }
}
