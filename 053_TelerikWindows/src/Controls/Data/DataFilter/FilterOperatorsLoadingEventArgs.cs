namespace Telerik.Windows.Controls.Data.DataFilter
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Telerik.Windows.Data;

    /// <summary>
    /// The corresponding Event Args passed to the FilterOperatorsLoadingEventArgs event.
    /// </summary>
    public class FilterOperatorsLoadingEventArgs : EventArgs
    {
        private readonly ItemPropertyDefinition itemPropertyDefinition;
        private RemoveOnlyCollection<FilterOperator> availableOperators;
        /// <summary>
        /// Stays null unless a handler sets it; null means the first remaining available operator
        /// is used.
        /// </summary>
        private FilterOperator? defaultOperator;

        /// <summary>
        /// Gets the ItemPropertyDefinition for which the operators are loading.
        /// </summary>
        /// <value>The DataFilter's ItemPropertyDefinition for which the operators are loading.</value>
        public ItemPropertyDefinition ItemPropertyDefinition
        {
            get
            {
                return this.itemPropertyDefinition;
            }
        }

        /// <summary>
        /// Gets the DataFilter's RemoveOnlyCollection of provided/available FilterOperators - i.e. the operators that will be used as a data source for the operator selectors UI.
        /// </summary>
        /// <value>The DataFilter's RemoveOnlyCollection of available FilterOperators.</value>
        public RemoveOnlyCollection<FilterOperator> AvailableOperators
        {
            get
            {
                return this.availableOperators;
            }
        }

        /// <summary>
        /// Gets or sets the default operator of the current SimpleFilter.
        /// If the default operator is null or not set - then the first operator in AvailableOperators is considered to be the default.
        /// If you pass an unavailable operator - the first one will be considered as default.
        /// </summary>
        /// <value>The default operator of the current SimpleFilter.</value>
        public FilterOperator? DefaultOperator
        {
            get
            {
                return this.defaultOperator;
            }
            set
            {
                this.defaultOperator = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterOperatorsLoadingEventArgs" /> class.
        /// </summary>
        public FilterOperatorsLoadingEventArgs(ItemPropertyDefinition itemPropertyDefinition, IEnumerable<FilterOperator> availableOperators)
        {
            // Both arguments are required; the definition is checked first, so a call with both
            // null reports itemPropertyDefinition.
            if (itemPropertyDefinition == null)
            {
                throw new ArgumentNullException("itemPropertyDefinition");
            }
            else
            {
                this.itemPropertyDefinition = itemPropertyDefinition;
            }

            if (availableOperators == null)
            {
                throw new ArgumentNullException("availableOperators");
            }
            else
            {
                // The incoming sequence is copied into a list once, so handlers that remove
                // operators change only this snapshot and never the caller's source or a lazy
                // query re-run.
                this.availableOperators = new RemoveOnlyCollection<FilterOperator>(availableOperators.ToList());
            }
        }
    }
}
