/*
 * Keeps the filtering UI state of one column in step with its ColumnFilterDescriptor: a list of
 * distinct values that can be checked, two field filters joined by a logical operator, and the
 * operators the user can pick. Refresh reloads this state from the column and the descriptor.
 * Edits reach ApplyFilters through change handlers unless the column defers filtering.
 * ApplyFilters collects added and removed descriptors and lets the column's Filtering callback
 * cancel. On cancel it rolls back the pending edits; otherwise it writes them to the descriptor
 * with notifications suspended and then reports Filtered. Handlers are detached around
 * programmatic edits so those edits do not start another apply.
 */
namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using Telerik.Windows.Data;

    /// <summary>
    /// Represents the view-model of the RadGridView filtering UI elements.
    /// </summary>
    public sealed class FilteringViewModel : ViewModelBase
    {
        private readonly IFilterableColumn column;
        /// <summary>
        /// Builds a DistinctValueViewModel for each source value through
        /// CreateDistinctValueViewModel; its ItemChanged event drives filtering.
        /// </summary>
        private readonly DistinctValueViewModelCollection distinctValues;
        /// <summary>
        /// Defaults from the last FilterOperatorsLoading call, which ClearFilters uses to reset the
        /// operators; without a value the first available action is used instead.
        /// </summary>
        private FilterOperator? defaultOperator1;
        private FilterOperator? defaultOperator2;
        /// <summary>
        /// Pending logical operator; it counts as dirty while it differs from the descriptor's
        /// FieldFilter.LogicalOperator.
        /// </summary>
        private FilterCompositionLogicalOperator fieldFilterLogicalOperator;
        private readonly IEnumerable<FilterCompositionLogicalOperator> logicalOperators = EnumHelper.GetValues<FilterCompositionLogicalOperator>();

        internal FilteringViewModel(IFilterableColumn column)
        {
            if (column == null)
            {
                throw new ArgumentNullException("column");
            }

            this.column = column;

            this.distinctValues = new DistinctValueViewModelCollection(this.CreateDistinctValueViewModel);
            this.distinctValues.ItemChanged += this.OnDistinctValuesItemChanged;

            this.AvailableActions = new ObservableCollection<FilterOperator>();

            this.logicalOperators = EnumHelper.GetValues<FilterCompositionLogicalOperator>();

            // Each field filter view model wraps the descriptor's own field filter and gets the
            // raw distinct values as a deferred Select, so it always enumerates the collection's
            // current items.
            this.Filter1 = new FilterDescriptorViewModel(this.column.ColumnFilterDescriptor.FieldFilter.Filter1, this.distinctValues.Select(dvvm => dvvm.RawValue));
            this.Filter1.PropertyChanged += this.OnFieldFilterPropertyChanged;

            this.Filter2 = new FilterDescriptorViewModel(this.column.ColumnFilterDescriptor.FieldFilter.Filter2, this.distinctValues.Select(dvvm => dvvm.RawValue));
            this.Filter2.PropertyChanged += this.OnFieldFilterPropertyChanged;
        }

        /// <summary>
        /// Gets or sets a value indicating whether the <c>SelectAll</c> check box is in indeterminate state.
        /// </summary>
        public bool? SelectAll
        {
            get
            {
                // Returns the IsActive value shared by all items, or null as soon as one differs;
                // for example active, active, inactive gives null, and an empty list gives false.
                bool? selectAll = false;

                for (int i = 0; i < this.distinctValues.Count; i++)
                {
                    var distinctValue = this.distinctValues[i];

                    if (i == 0)
                    {
                        selectAll = distinctValue.IsActive;
                    }
                    else if (distinctValue.IsActive != selectAll)
                    {
                        return null;
                    }
                }

                return selectAll;
            }
            set
            {
                // A null (indeterminate) value from the check box is treated as false, so it
                // unchecks every item.
                this.ToggleSelectAll(value.GetValueOrDefault(false));
                this.OnPropertyChanged("SelectAll");
            }
        }

        /// <summary>
        /// Gets the distinct values.
        /// </summary>
        public IEnumerable<DistinctValueViewModel> DistinctValues
        {
            get
            {
                return this.distinctValues;
            }
        }

        public ObservableCollection<FilterOperator> AvailableActions { get; private set; }

        public IEnumerable<FilterCompositionLogicalOperator> LogicalOperators
        {
            get
            {
                return this.logicalOperators;
            }
        }

        public FilterCompositionLogicalOperator FieldFilterLogicalOperator
        {
            get
            {
                return this.fieldFilterLogicalOperator;
            }
            set
            {
                if (this.fieldFilterLogicalOperator != value)
                {
                    this.fieldFilterLogicalOperator = value;

                    // In deferred mode the new operator stays pending until ApplyFilters runs.
                    if (!this.column.IsFilteringDeferred)
                    {
                        this.ApplyFilters();
                    }

                    this.OnPropertyChanged("FieldFilterLogicalOperator");
                }
            }
        }

        public FilterDescriptorViewModel Filter1 { get; private set; }

        public FilterDescriptorViewModel Filter2 { get; private set; }

        private bool IsFieldFilterLogicalOperatorDirty
        {
            get
            {
                // Compares the pending operator with the one stored in the descriptor, so
                // ApplyFilters can tell that there is work even when no descriptor was added or
                // removed.
                return this.fieldFilterLogicalOperator != this.column.ColumnFilterDescriptor.FieldFilter.LogicalOperator;
            }
        }

        internal void Refresh()
        {
            // Rebuilds the distinct values and reloads the field filters and operators, then
            // announces SelectAll because its value depends on the new items.
            this.RefreshDistinctValues();
            this.RefreshFieldFilters();
            this.OnPropertyChanged("SelectAll");
        }

        internal void ApplyFilters()
        {
            // Only items whose state has changed are included: a changed item that is now active
            // gives an added descriptor, a changed item that is now inactive gives a removed one,
            // and unchanged items are left out.
            var activeDistinctValues = this.DistinctValues.Where(dvvm => dvvm.HasChanges && dvvm.IsActive).ToList();
            var inactiveDistinctValues = this.DistinctValues.Where(dvvm => dvvm.HasChanges && !dvvm.IsActive).ToList();

            var added = new List<IFilterDescriptor>(activeDistinctValues.Select(dvvm => dvvm.FilterDescriptor).Cast<IFilterDescriptor>());
            var removed = new List<IFilterDescriptor>(inactiveDistinctValues.Select(dvvm => dvvm.FilterDescriptor).Cast<IFilterDescriptor>());

            // Each field filter adds its own added or removed descriptors to the same lists, which
            // are passed by ref.
            FilterDescriptorViewModel.PopulateAddedAndRemovedFieldFilters(this.Filter1, ref added, ref removed);

            FilterDescriptorViewModel.PopulateAddedAndRemovedFieldFilters(this.Filter2, ref added, ref removed);

            //// Needed for FieldFilterLogicalOperator.
            if (added.Count == 0 && removed.Count == 0 && !this.IsFieldFilterLogicalOperatorDirty)
            {
                // With nothing added or removed and the logical operator unchanged, there is
                // nothing to report, so no Filtering event is raised.
                return;
            }

            // True means a Filtering handler cancelled: all pending edits are rolled back to the
            // descriptor's state, with the handlers detached so the rollback does not call
            // ApplyFilters again.
            if (this.CallFiltering(added, removed))
            {
                this.distinctValues.ItemChanged -= this.OnDistinctValuesItemChanged;
                activeDistinctValues.ForEach(dvvm => dvvm.RejectChanges());
                inactiveDistinctValues.ForEach(dvvm => dvvm.RejectChanges());
                this.distinctValues.ItemChanged += this.OnDistinctValuesItemChanged;

                this.Filter1.PropertyChanged -= this.OnFieldFilterPropertyChanged;
                this.Filter1.RejectChanges();
                this.Filter1.PropertyChanged += this.OnFieldFilterPropertyChanged;

                this.Filter2.PropertyChanged -= this.OnFieldFilterPropertyChanged;
                this.Filter2.RejectChanges();
                this.Filter2.PropertyChanged += this.OnFieldFilterPropertyChanged;
            }
            else
            {
                ((ISuspendNotifications)this.column.ColumnFilterDescriptor).SuspendNotifications();

                // With the descriptor's notifications suspended, each accepted distinct value is
                // added to or removed from the DistinctFilter by its raw value.
                foreach (var dvvm in activeDistinctValues)
                {
                    dvvm.AcceptChanges();
                    this.column.ColumnFilterDescriptor.DistinctFilter.AddDistinctValue(dvvm.RawValue);
                }

                foreach (var dvvm in inactiveDistinctValues)
                {
                    dvvm.AcceptChanges();
                    this.column.ColumnFilterDescriptor.DistinctFilter.RemoveDistinctValue(dvvm.RawValue);
                }

                if (this.Filter1.HasChanges)
                {
                    this.Filter1.AcceptChanges();
                }

                if (this.IsFieldFilterLogicalOperatorDirty)
                {
                    this.column.ColumnFilterDescriptor.FieldFilter.LogicalOperator = this.FieldFilterLogicalOperator;
                }

                if (this.Filter2.HasChanges)
                {
                    this.Filter2.AcceptChanges();
                }

                ((ISuspendNotifications)this.column.ColumnFilterDescriptor).ResumeNotifications();

                // Filtered is raised only after notifications resume, and it gets the same lists
                // that were offered to Filtering.
                this.CallFiltered(added, removed);
            }

            // SelectAll is announced in both branches, because item states have either been
            // accepted or rolled back.
            this.OnPropertyChanged("SelectAll");
        }

        internal void ClearFilters()
        {
            //// Listing required because ClearFilters can clear field filters too.
            var removedFilterDescriptors = new List<IFilterDescriptor>(this.column.ColumnFilterDescriptor.DistinctFilter.FilterDescriptors.Cast<IFilterDescriptor>());

            if (this.Filter1.IsActive)
            {
                // An active field filter is reported through a copy of its actual descriptor,
                // taken before the column's filters are cleared.
                removedFilterDescriptors.Add((IFilterDescriptor)this.Filter1.CreateCopyOfActual());
            }

            if (this.Filter2.IsActive)
            {
                removedFilterDescriptors.Add((IFilterDescriptor)this.Filter2.CreateCopyOfActual());
            }

            if (removedFilterDescriptors.Count > 0)
            {
                // If Filtering is cancelled, the method returns before touching the column or the
                // view models, so everything stays as it was.
                if (this.CallFiltering(Enumerable.Empty<IFilterDescriptor>(), removedFilterDescriptors))
                {
                    return;
                }

                // When nothing was filtered, no events are raised, but the view models below are
                // still reset.
                this.column.ClearFilters();
            }

            this.distinctValues.ItemChanged -= this.OnDistinctValuesItemChanged;

            // Every distinct value is unchecked and accepted as its base state, with ItemChanged
            // detached so this reset does not start ApplyFilters.
            foreach (var distinctValue in this.distinctValues)
            {
                distinctValue.IsActive = false;
                distinctValue.AcceptChanges();
            }

            this.distinctValues.ItemChanged += this.OnDistinctValuesItemChanged;

            this.OnPropertyChanged("SelectAll");

            this.Filter1.PropertyChanged -= this.OnFieldFilterPropertyChanged;
            // The operator goes back to the default from the last FilterOperatorsLoading call, or
            // else to the first available action; FirstOrDefault gives the default FilterOperator
            // value when the list is empty.
            this.Filter1.Operator = (this.defaultOperator1.HasValue && this.defaultOperator1.HasValue) ? this.defaultOperator1.Value : this.AvailableActions.FirstOrDefault();
            this.Filter1.Value = OperatorValueFilterDescriptorBase.UnsetValue;
            // Value is reset to UnsetValue, and the change is announced explicitly.
            this.Filter1.RaisePropertyChanged("Value");
            this.Filter1.IsCaseSensitive = false;
            this.Filter1.AcceptChanges();
            this.Filter1.PropertyChanged += this.OnFieldFilterPropertyChanged;

            // The field is set directly rather than through the property, so resetting to And
            // triggers no ApplyFilters.
            this.fieldFilterLogicalOperator = FilterCompositionLogicalOperator.And;
            this.OnPropertyChanged("FieldFilterLogicalOperator");

            this.Filter2.PropertyChanged -= this.OnFieldFilterPropertyChanged;
            this.Filter2.Operator = (this.defaultOperator2.HasValue && this.defaultOperator2.HasValue) ? this.defaultOperator2.Value : this.AvailableActions.FirstOrDefault();
            this.Filter2.Value = OperatorValueFilterDescriptorBase.UnsetValue;
            this.Filter2.RaisePropertyChanged("Value");
            this.Filter2.IsCaseSensitive = false;
            this.Filter2.AcceptChanges();
            this.Filter2.PropertyChanged += this.OnFieldFilterPropertyChanged;

            // Filtered is raised last, after the column and every view model have been reset.
            if (removedFilterDescriptors.Count > 0)
            {
                this.CallFiltered(Enumerable.Empty<IFilterDescriptor>(), removedFilterDescriptors);
            }
        }

        private void RefreshDistinctValues()
        {
            this.distinctValues.Clear();
            // The old items are cleared, and the new ones come from the column's current distinct
            // values.
            this.distinctValues.SetSource(this.column.GetDistinctValues());
        }

        private void RefreshFieldFilters()
        {
            // The pending logical operator and both field filters are reset to the descriptor's
            // state; RejectChanges runs with the handlers detached so it does not call
            // ApplyFilters.
            this.fieldFilterLogicalOperator = this.column.ColumnFilterDescriptor.FieldFilter.LogicalOperator;
            this.OnPropertyChanged("FieldFilterLogicalOperator");

            this.Filter1.PropertyChanged -= this.OnFieldFilterPropertyChanged;
            this.Filter1.RejectChanges();
            this.Filter1.PropertyChanged += this.OnFieldFilterPropertyChanged;

            this.Filter2.PropertyChanged -= this.OnFieldFilterPropertyChanged;
            this.Filter2.RejectChanges();
            this.Filter2.PropertyChanged += this.OnFieldFilterPropertyChanged;

            // The returned args supply the default operators kept for ClearFilters and the
            // operator list shown to the user.
            var args = this.column.CallFilterOperatorsLoading();
            this.defaultOperator1 = args.DefaultOperator1;
            this.defaultOperator2 = args.DefaultOperator2;

            //// BEGIN Needed for directly assigning 'AvailableActions'.
            //// Avoiding binding changes.

            bool availableOperatorsChanged = !CollectionHelper.AreEquivalent(args.AvailableOperators, this.AvailableActions, (left, right) => left == right);
            // AvailableActions is refilled only when the new operators differ from those shown,
            // compared element by element, so an unchanged list keeps its items.
            if (availableOperatorsChanged)
            {
                if (this.AvailableActions.Count > 0)
                {
                    this.AvailableActions.Clear();
                }

                this.AvailableActions.AddRange(args.AvailableOperators);
            }

            // A default is applied only to an inactive filter, so a filter that already filters
            // keeps its operator.
            if (args.DefaultOperator1.HasValue && !this.Filter1.IsActive)
            {
                if (this.Filter1.Operator != args.DefaultOperator1.Value)
                {
                    this.Filter1.Operator = args.DefaultOperator1.Value;
                }
            }

            if (args.DefaultOperator2.HasValue && !this.Filter2.IsActive)
            {
                if (this.Filter2.Operator != args.DefaultOperator2.Value)
                {
                    this.Filter2.Operator = args.DefaultOperator2.Value;
                }
            }

            // Operator is announced for both filters whether or not it was set above.
            this.Filter1.RaisePropertyChanged("Operator");
            this.Filter2.RaisePropertyChanged("Operator");

            //// END
        }

        private void OnFieldFilterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Deferred columns collect field filter edits without applying them.
            if (this.column.IsFilteringDeferred)
            {
                return;
            }

            this.ApplyFilters();
        }

        private void OnDistinctValuesItemChanged(object sender, ItemChangedEventArgs<DistinctValueViewModel> e)
        {
            this.OnDistinctValuesChanged();
        }

        private void OnDistinctValuesChanged()
        {
            // In deferred mode only SelectAll is refreshed, and the item changes stay pending
            // until ApplyFilters runs.
            if (this.column.IsFilteringDeferred)
            {
                this.OnPropertyChanged("SelectAll");
                return;
            }

            this.ApplyFilters();
        }

        private void ToggleSelectAll(bool activate)
        {
            // Items are switched with ItemChanged detached, so the changes are handled once
            // afterwards rather than once per item.
            this.distinctValues.ItemChanged -= this.OnDistinctValuesItemChanged;
            this.distinctValues.ToList().ForEach(dvvm => dvvm.IsActive = activate);
            this.distinctValues.ItemChanged += this.OnDistinctValuesItemChanged;

            this.OnDistinctValuesChanged();
        }

        private DistinctValueViewModel CreateDistinctValueViewModel(object distinctValue)
        {
            // A value already in the DistinctFilter starts checked and reuses its descriptor; any
            // other value starts unchecked with a new descriptor built from the filter's
            // comparison operator.
            var filterDescriptor = this.column.ColumnFilterDescriptor.DistinctFilter.TryFindDescriptor(distinctValue);
            var isActive = true;

            if (filterDescriptor == null)
            {
                isActive = false;
                filterDescriptor = this.column.CreateSimpleFilterDescriptor(distinctValue, this.column.ColumnFilterDescriptor.DistinctFilter.DistinctValuesComparisonOperator);
            }

            return new DistinctValueViewModel(filterDescriptor, this.column.FilteringDisplayFunc, isActive);
        }

        private bool CallFiltering(IEnumerable<IFilterDescriptor> added, IEnumerable<IFilterDescriptor> removed)
        {
            var filteringArgs = this.column.CallFiltering(added, removed);
            // Returns the args' Cancel flag, so true means a handler cancelled the change.
            return filteringArgs.Cancel;
        }

        private void CallFiltered(IEnumerable<IFilterDescriptor> added, IEnumerable<IFilterDescriptor> removed)
        {
            this.column.CallFiltered(added, removed);
        }
    }
}
