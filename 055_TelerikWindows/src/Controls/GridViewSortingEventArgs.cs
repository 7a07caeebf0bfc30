using System;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Event arguments used for the <see cref="GridViewDataControl.Sorting"/> and <see cref="GridViewDataControl.PreparingSorting"/> events.
    /// </summary>
    public class GridViewSortingEventArgs : CancelRoutedEventArgs
    {
        /// <summary>
        /// Held in a field rather than an auto-property so that only assignments made through the
        /// public setter mark the state as custom.
        /// </summary>
        private SortingState newSortingState;

        /// <summary>
        /// Initializes a new instance of the GridViewSortingEventArgs class.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="oldSortingState">The old sorting state.</param>
        /// <param name="newSortingState">The new sorting state.</param>
        public GridViewSortingEventArgs(GridViewColumn column, SortingState oldSortingState, SortingState newSortingState)
            : this(column, oldSortingState, newSortingState, false)
        {
        }

        /// <summary>
        /// The multiple-column flag is only reachable through FromColumn; the public constructor
        /// always passes false.
        /// </summary>
        private GridViewSortingEventArgs(GridViewColumn column, SortingState oldSortingState, SortingState newSortingState, bool isMultipleColumnSorting)
        {
            // Column is required because DataControl dereferences it without a check.
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            this.OldSortingState = oldSortingState;
            this.newSortingState = newSortingState;
            this.Column = column;
            this.IsMultipleColumnSorting = isMultipleColumnSorting;
        }

        /// <summary>
        /// Gets the old SortingState.
        /// </summary>
        public SortingState OldSortingState { get; private set; }

        /// <summary>
        /// Gets or sets the new SortingState of the sorting operation.
        /// </summary>
        public SortingState NewSortingState
        {
            get
            {
                return this.newSortingState;
            }
            set
            {
                // Any assignment, even one back to the proposed value, marks the state as custom,
                // so the sorter can tell that a handler intervened.
                this.newSortingState = value;
                this.IsCustomNewSortingStateSet = true;
            }
        }

        /// <summary>
        /// Gets the column being sorted.
        /// </summary>
        public GridViewColumn Column { get; private set; }

        /// <summary>
        /// Gets the data control that raised the event.
        /// </summary>
        public GridViewDataControl DataControl
        {
            get
            {
                return this.Column.DataControl;
            }
        }

        /// <summary>
        /// Gets whether multiple column sorting is occured.
        /// </summary>
        public bool IsMultipleColumnSorting { get; private set; }

        /// <summary>
        /// Set only by the NewSortingState setter; the constructors leave it false.
        /// </summary>
        internal bool IsCustomNewSortingStateSet { get; private set; }

        /// <summary>
        /// The proposed state is the column's current state advanced by GetNextState, so handlers
        /// see the transition a click would make before it is applied.
        /// </summary>
        internal static GridViewSortingEventArgs FromColumn(GridViewColumn column, bool isMultipleColumnSorting)
        {
            var oldState = column.SortingState;
            var newState = column.SortingState.GetNextState();
            return new GridViewSortingEventArgs(column, oldState, newState, isMultipleColumnSorting);
        }
    } 
}
