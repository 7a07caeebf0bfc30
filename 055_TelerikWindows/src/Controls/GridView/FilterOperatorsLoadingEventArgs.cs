/*
 * Carries the data for an event raised while a column's filter operators load. It holds the
 * column, the operators that can be offered, and optional default operators for the two field
 * filters.
 */
namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Telerik.Windows.Data;

    public class FilterOperatorsLoadingEventArgs : EventArgs
    {
        internal FilterOperatorsLoadingEventArgs(GridViewColumn column, IEnumerable<FilterOperator> availableOperators)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            this.Column = column;

            if (availableOperators == null)
            {
                throw new ArgumentNullException("availableOperators");
            }

            // The operators are copied into a new list and wrapped in a RemoveOnlyCollection, so
            // handlers work on this event's own collection and not on the caller's sequence.
            this.AvailableOperators = new RemoveOnlyCollection<FilterOperator>(availableOperators.ToList());
        }

        public GridViewColumn Column { get; private set; }

        public RemoveOnlyCollection<FilterOperator> AvailableOperators { get; private set; }

        [Obsolete("This property is obsolete and will be removed. Please use DefaultOperator1 and DefaultOperator2 instead.")]
        public FilterOperator? DefaultOperator
        {
            get
            {
                return this.DefaultOperator1;
            }
            set
            {
                // Setting the obsolete property sets both defaults to the same value, while
                // reading it returns only DefaultOperator1.
                this.DefaultOperator1 = value;
                this.DefaultOperator2 = value;
            }
        }

        public FilterOperator? DefaultOperator1 { get; set; }

        public FilterOperator? DefaultOperator2 { get; set; }
    }
}
