/*
 * Exposes the first simple filter of a column's field filter as an editable operator, value and
 * case-sensitivity triple for a filtering control. The constructor builds the operator list, picks
 * the starting selection, and subscribes to the descriptor and to the column's target-filter
 * collection. Each change to the selected operator, Value or IsCaseSensitive runs ApplyFilter.
 * ApplyFilter compares this state with the descriptor and reports copies of the removed and added
 * descriptors through the column's CallFiltering hook. It then writes the state back
 * (AcceptChanges), or reloads it from the descriptor (RejectChanges) when cancelled. Descriptor
 * changes made elsewhere come back through OnFilterDescriptorPropertyChanged, and writes made here
 * detach that handler first so they do not echo.
 */
namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using Telerik.Windows.Data;

    /// <summary>
    /// Implements a presentation model that wraps an <see cref="OperatorValueFilterDescriptorBase"/>.
    /// </summary>
    public sealed class FieldFilterControlViewModel : ViewModelBase
    {

        /// <summary>
        /// Keys for pseudo-operator items that carry a localization key instead of a real operator;
        /// OnSelectedOperatorViewModelChanged switches on these exact strings.
        /// </summary>
        internal const string GridViewClearFilter = "GridViewClearFilter";
        internal const string GridViewFilterIsTrue = "GridViewFilterIsTrue";
        internal const string GridViewFilterIsFalse = "GridViewFilterIsFalse";

        /// <summary>
        /// Filled once by the constructor in a fixed order: the clear item first, then the
        /// true/false items for boolean columns, then the column's operators.
        /// </summary>
        private readonly IList<FilterOperatorViewModel> availableOperatorViewModels = new List<FilterOperatorViewModel>();

        private IFilterableColumn column;

        private OperatorValueFilterDescriptorBase filterDescriptor;
        private FilterOperatorViewModel selectedOperatorViewModel;

        private FilterOperator? defaultOperator;

        /// <summary>
        /// Starts as UnsetValue, but the constructor replaces it at once with the descriptor's
        /// value.
        /// </summary>
        private object valueField = OperatorValueFilterDescriptorBase.UnsetValue;
        private bool isCaseSensitive;

        /// <summary>
        /// Kept so that Dispose unsubscribes from the same collection instance the constructor
        /// subscribed to.
        /// </summary>
        private INotifyCollectionChanged targetFilters;

        private IEnumerable<object> distinctValues;

        private bool editorIsEnabled;

        private Visibility funnelFillVisibility;

        internal FieldFilterControlViewModel(IFilterableColumn column, IEnumerable<object> distinctValues)
        {
            this.column = column;
            // Only Filter1 of the field filter is edited here; Filter2 is never touched by this
            // class.
            this.filterDescriptor = this.column.ColumnFilterDescriptor.FieldFilter.Filter1;
            this.distinctValues = distinctValues;
            this.valueField = this.filterDescriptor.Value;
            this.isCaseSensitive = this.filterDescriptor.IsCaseSensitive;

            // Order matters: the operator list must exist before InitializeDefaultFilterOperator
            // chooses a selection from it, and RefreshEditorIsEnabled reads that selection.
            this.PopulateAvailableFilterOperatorViewModels();
            this.InitializeDefaultFilterOperator();
            this.RefreshFunnelFillVisibility();
            this.RefreshEditorIsEnabled();
            // Subscribing only now means the Operator write made by
            // InitializeDefaultFilterOperator above does not reach
            // OnFilterDescriptorPropertyChanged.
            this.filterDescriptor.PropertyChanged += this.OnFilterDescriptorPropertyChanged;

            this.targetFilters = this.column.TargetFilters;
            this.targetFilters.CollectionChanged += this.OnTargetFiltersCollectionChanged;
        }

        /// <summary>
        /// Gets the available operator view models.
        /// </summary>
        public IEnumerable<FilterOperatorViewModel> AvailableOperatorViewModels
        {
            get
            {
                return this.availableOperatorViewModels;
            }
        }

        /// <summary>
        /// Gets the distinct values of the bound column.
        /// In the FilterValue scenario these values should be displayed in the Value editor.
        /// </summary>
        public IEnumerable<object> RawDistinctValues
        {
            get
            {
                return this.distinctValues;
            }
        }

        private void PopulateAvailableFilterOperatorViewModels()
        {
            // The column supplies the operator list and DefaultOperator1 in the returned args; for
            // boolean columns that list is changed below before it is turned into items.
            var args = this.column.CallFilterOperatorsLoading();
            this.defaultOperator = args.DefaultOperator1;

            this.availableOperatorViewModels.Add(new FilterOperatorViewModel(GridViewClearFilter));

            // For bool and bool? columns, IsEqualTo and IsNotEqualTo are replaced by "is true" and
            // "is false" items, which both use IsEqualTo, and IsEqualTo becomes the default. For
            // example, the operators [IsEqualTo, IsNotEqualTo, IsNull] yield Clear, IsTrue,
            // IsFalse, IsNull.
            if (this.IsBooleanFilter)
            {
                args.AvailableOperators.Remove(FilterOperator.IsEqualTo);
                args.AvailableOperators.Remove(FilterOperator.IsNotEqualTo);

                this.availableOperatorViewModels.Add(new FilterOperatorViewModel(GridViewFilterIsTrue, FilterOperator.IsEqualTo));
                this.availableOperatorViewModels.Add(new FilterOperatorViewModel(GridViewFilterIsFalse, FilterOperator.IsEqualTo));

                this.defaultOperator = FilterOperator.IsEqualTo;
            }

            foreach (var filterOperator in args.AvailableOperators)
            {
                this.availableOperatorViewModels.Add(new FilterOperatorViewModel(filterOperator));
            }
        }

        private bool IsBooleanFilter
        {
            get
            {
                return this.column.EffectiveFilteringType == typeof(bool) || this.column.EffectiveFilteringType == typeof(bool?);
            }
        }

        /// <summary>
        /// Gets or sets the selected operator view model.
        /// </summary>
        /// <value>The selected operator view model.</value>
        public FilterOperatorViewModel SelectedOperatorViewModel
        {
            get
            {
                return this.selectedOperatorViewModel;
            }
            set
            {
                // Reference comparison, so selecting the item that is already selected does
                // nothing; for example, the clear action does not run a second time.
                if (!object.ReferenceEquals(this.selectedOperatorViewModel, value))
                {
                    this.selectedOperatorViewModel = value;
                    // The filter is applied or cleared before the editor state is refreshed and
                    // before bindings are told of the new selection.
                    this.OnSelectedOperatorViewModelChanged();
                    this.RefreshEditorIsEnabled();
                    this.OnPropertyChanged("SelectedOperatorViewModel");
                }
            }
        }

        private void OnSelectedOperatorViewModelChanged()
        {
            if (this.SelectedOperatorViewModel != null)
            {
                // Real items go straight to ApplyFilter. Other items are handled by their
                // localization key, and an unknown key does nothing.
                if (this.SelectedOperatorViewModel.IsReal)
                {
                    this.ApplyFilter();
                }
                else if (this.SelectedOperatorViewModel.LocalizationKey != null)
                {
                    switch (this.SelectedOperatorViewModel.LocalizationKey)
                    {
                        case GridViewClearFilter:
                            this.ClearFilter();
                            break;

                        case GridViewFilterIsTrue:
                            // The handler is detached while the operator is set. Otherwise its
                            // resync would read the descriptor's old value and replace the item
                            // just selected, for example re-selecting "is false" after "is true"
                            // was chosen.
                            this.SetFilterDescriptorOperatorToIsEqualToNoCallback();
                            // The Value setter applies the filter, so the boolean value is what
                            // sets the filter here.
                            this.Value = true;
                            break;

                        case GridViewFilterIsFalse:
                            this.SetFilterDescriptorOperatorToIsEqualToNoCallback();
                            this.Value = false;
                            break;
                    }
                }
            }
        }

        private void SetFilterDescriptorOperatorToIsEqualToNoCallback()
        {
            this.filterDescriptor.PropertyChanged -= this.OnFilterDescriptorPropertyChanged;
            this.filterDescriptor.Operator = FilterOperator.IsEqualTo;
            this.filterDescriptor.PropertyChanged += this.OnFilterDescriptorPropertyChanged;
        }

        private void RefreshEditorIsEnabled()
        {
            // Unary operators, which take no value, disable the editor. An item with no operator
            // falls back to the enum's default value through GetValueOrDefault.
            this.EditorIsEnabled = !this.SelectedOperatorViewModel.FilterOperator.GetValueOrDefault().IsUnary();
        }

        /// <summary>
        /// Gets value which indicates whether the value editor is enabled.
        /// </summary>
        public bool EditorIsEnabled
        {
            get
            {
                return this.editorIsEnabled;
            }

            private set
            {
                if (this.editorIsEnabled != value)
                {
                    this.editorIsEnabled = value;
                    this.OnPropertyChanged("EditorIsEnabled");
                }
            }
        }

        /// <summary>
        /// Writes the field rather than the property, so no filter is applied; the notification is
        /// raised by hand at the end.
        /// </summary>
        private void SyncSelectedOperatorViewModelFieldWithFilterDescriptorOperator()
        {
            if (this.IsBooleanFilter)
            {
                // For true/false columns the selection follows the value, not the operator, since
                // both true and false items use IsEqualTo. Any other value selects the matching
                // real operator, or the clear item when there is none.
                if (object.Equals(this.filterDescriptor.Value, true))
                {
                    // Each localization key appears once in the list, so SingleOrDefault finds
                    // exactly that item.
                    this.selectedOperatorViewModel = this.AvailableOperatorViewModels.SingleOrDefault(vm => vm.LocalizationKey == GridViewFilterIsTrue);
                }
                else if (object.Equals(this.filterDescriptor.Value, false))
                {
                    this.selectedOperatorViewModel = this.AvailableOperatorViewModels.SingleOrDefault(vm => vm.LocalizationKey == GridViewFilterIsFalse);
                }
                else if (object.Equals(this.filterDescriptor.Value, OperatorValueFilterDescriptorBase.UnsetValue))
                {
                    this.selectedOperatorViewModel = this.AvailableOperatorViewModels.SingleOrDefault(vm => vm.LocalizationKey == GridViewClearFilter);
                }
                else
                {
                    this.selectedOperatorViewModel = this.AvailableOperatorViewModels.FirstOrDefault(vm => vm.IsReal && vm.FilterOperator == this.filterDescriptor.Operator)
                        ?? this.AvailableOperatorViewModels.SingleOrDefault(vm => vm.LocalizationKey == GridViewClearFilter);
                }
            }
            else
            {
                // SingleOrDefault throws if the column's list held the same operator twice, so
                // operators must be unique.
                var operatorVm = this.AvailableOperatorViewModels.SingleOrDefault(
                    vm => vm.IsReal 
                       && vm.FilterOperator == this.filterDescriptor.Operator);

                if (operatorVm != null)
                {
                    this.selectedOperatorViewModel = operatorVm;
                }
                else
                {
                    // NOTE: Default to the clear filter item if the operator does not exist.
                    this.selectedOperatorViewModel = this.AvailableOperatorViewModels.SingleOrDefault(vm => vm.LocalizationKey == GridViewClearFilter);
                }
            }

            // Raised every time, even when the selection did not change.
            this.OnPropertyChanged("SelectedOperatorViewModel");
        }

        /// <summary>
        /// Gets or sets the value of this filter.
        /// </summary>
        public object Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                // Reference inequality, not Equals, so a newly boxed value that equals the stored
                // one still passes and is applied again.
                if (this.valueField != value)
                {
                    // Normalization order: UnsetValue is kept as is. With no DataType, any value
                    // is accepted. Null or "" becomes UnsetValue for non-nullable value types such
                    // as int, or null for types such as int? or string. Compatible types are kept.
                    // A numeric value for a numeric type is kept without conversion, so an int
                    // stays an int in a double column. Anything else goes through TryConvert.
                    if (value == OperatorValueFilterDescriptorBase.UnsetValue)
                    {
                        this.valueField = OperatorValueFilterDescriptorBase.UnsetValue;
                    }
                    else if (this.filterDescriptor.DataType == null)
                    {
                        this.valueField = value;
                    }
                    else if (FilterDescriptorViewModel.IsNullOrAnEmptyString(value))
                    {
                        if (this.filterDescriptor.DataType.IsValueType && !this.filterDescriptor.DataType.IsNullableType())
                        {
                            this.valueField = OperatorValueFilterDescriptorBase.UnsetValue;
                        }
                        else
                        {
                            this.valueField = null;
                        }
                    }
                    else if (value.GetType().IsCompatibleWith(this.filterDescriptor.DataType))
                    {
                        this.valueField = value;
                    }
                    else if (this.filterDescriptor.DataType.IsNumericType() && value.GetType().IsNumericType())
                    {
                        this.valueField = value;
                    }
                    else
                    {
                        object convertedValue;

                        var conversionSucceeded = value.TryConvert(this.filterDescriptor.DataType, out convertedValue);

                        if (conversionSucceeded)
                        {
                            this.valueField = convertedValue;
                        }
                        else
                        {
                            var formatExceptionMsg = LocalizationManager.GetString("FilterEditorFormatExceptionMessage");

                            // The exception is thrown before the field is written or the filter
                            // applied, so the earlier value and filter stay in place.
                            throw new FormatException(formatExceptionMsg);
                        }
                    }

                    // Applied after the value is stored. The funnel is then refreshed, because the
                    // new value can change whether the filter is active.
                    this.ApplyFilter();
                    this.RefreshFunnelFillVisibility();
                    this.OnPropertyChanged("Value");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [IsCaseSensitive].
        /// </summary>
        public bool IsCaseSensitive
        {
            get
            {
                return this.isCaseSensitive;
            }
            set
            {
                if (this.isCaseSensitive != value)
                {
                    this.isCaseSensitive = value;
                    this.ApplyFilter();
                    this.OnPropertyChanged("IsCaseSensitive");
                }
            }
        }

        /// <summary>
        /// Gets or sets the visibility of the filter funnel that indicates that the column is being filtered.
        /// </summary>
        public Visibility FunnelFillVisibility
        {
            get
            {
                return this.funnelFillVisibility;
            }
            set
            {
                if (this.funnelFillVisibility != value)
                {
                    this.funnelFillVisibility = value;
                    this.OnPropertyChanged("FunnelFillVisibility");
                }
            }
        }

        private void RefreshFunnelFillVisibility()
        {
            this.FunnelFillVisibility = this.IsActive ? Visibility.Visible : Visibility.Collapsed;
        }

        private bool IsActive
        {
            get
            {
                // Active only when the descriptor itself is active and the column's
                // ColumnFilterDescriptor is in TargetFilters. A descriptor that has a value but is
                // not in that collection counts as inactive.
                return this.filterDescriptor.IsActive && this.column.TargetFilters.Contains(this.column.ColumnFilterDescriptor);
            }
        }

        /// <summary>
        /// Order of precedence: the operator of the currently active filter, then the column's
        /// default, then null, which makes the caller select the clear item.
        /// </summary>
        private FilterOperator? CalculateDefaultOperator()
        {
            if (this.IsActive)
            {
                return this.filterDescriptor.Operator;
            }

            if (this.defaultOperator.HasValue)
            {
                return this.defaultOperator.Value;
            }

            return null;
        }

        private void ClearFilter()
        {
            var removedFilters = new List<IFilterDescriptor>();

            // Only an active descriptor is reported as removed. When nothing is active, neither
            // the Filtering nor the Filtered hook runs, but the reset below still happens.
            if (this.filterDescriptor.IsActive)
            {
                // The copy uses this view model's current value and case flag. The clear item is
                // not a real operator, so the copy keeps the descriptor's operator.
                removedFilters.Add(this.CreateCopyOfActual());
            }

            if (removedFilters.Count > 0)
            {
                // When cancelled, the descriptor and this view model's value are left unchanged,
                // although the clear item stays selected.
                if (this.CallFiltering(Enumerable.Empty<IFilterDescriptor>(), removedFilters))
                {
                    return;
                }

                // The handler is detached while the column clears its filters, so the descriptor
                // changes made along the way do not resync this view model.
                this.filterDescriptor.PropertyChanged -= this.OnFilterDescriptorPropertyChanged;
                this.column.ClearFilters();
                this.filterDescriptor.PropertyChanged += this.OnFilterDescriptorPropertyChanged;
            }

            this.InitializeDefaultFilterOperator();
            this.RefreshEditorIsEnabled();

            // These setters each run ApplyFilter. The Filtered hook below is called only after
            // they finish.
            this.Value = OperatorValueFilterDescriptorBase.UnsetValue;
            this.IsCaseSensitive = false;

            if (removedFilters.Count > 0)
            {
                this.CallFiltered(Enumerable.Empty<IFilterDescriptor>(), removedFilters);
            }

            // Raised every time, even when the visibility value did not change.
            this.OnPropertyChanged("FunnelFillVisibility");
        }

        internal void InitializeDefaultFilterOperator()
        {
            var defaultOperator = this.CalculateDefaultOperator();
            if (defaultOperator.HasValue)
            {
                // Once the constructor has subscribed, this write raises
                // OnFilterDescriptorPropertyChanged, which also resyncs the selection.
                this.filterDescriptor.Operator = defaultOperator.Value;
                this.SyncSelectedOperatorViewModelFieldWithFilterDescriptorOperator();
            }
            else
            {
                // With no default operator, the descriptor is left as it is and only the selection
                // moves to the clear item.
                this.selectedOperatorViewModel = this.AvailableOperatorViewModels.SingleOrDefault(vm => vm.LocalizationKey == GridViewClearFilter);
                this.OnPropertyChanged("SelectedOperatorViewModel");
            }
        }

        /// <summary>
        /// Releases the filter descriptor and target filters subscriptions.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Both subscriptions are detached and the references dropped, so the descriptor
                // and the collection stop holding this view model through their handlers.
                if (this.filterDescriptor != null)
                {
                    this.filterDescriptor.PropertyChanged -= this.OnFilterDescriptorPropertyChanged;
                    this.filterDescriptor = null;
                }

                if (this.targetFilters != null)
                {
                    this.targetFilters.CollectionChanged -= this.OnTargetFiltersCollectionChanged;
                    this.targetFilters = null;
                }

                this.selectedOperatorViewModel = null;
                this.defaultOperator = null;
                this.valueField = null;
                this.column = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Example: the descriptor holds IsEqualTo with UnsetValue, and the user picks Contains and
        /// types "a". HasChanges is true and nothing is active, so only the new copy goes to the
        /// added list, provided that copy reports itself active.
        /// </summary>
        private void ApplyFilter()
        {
            // Clear Filter
            if (this.SelectedOperatorViewModel == null || !this.SelectedOperatorViewModel.FilterOperator.HasValue)
            {
                return;
            }

            var addedFilters = new List<IFilterDescriptor>();
            var removedFilters = new List<IFilterDescriptor>();

            // Copies of the old state go to the removed list and copies of the new state to the
            // added list; either list may end up empty.
            if (this.HasChanges)
            {
                if (this.filterDescriptor.IsActive)
                {
                    // Copied before AcceptChanges changes the descriptor, so the removed entry
                    // keeps the old state.
                    removedFilters.Add(this.filterDescriptor.Copy());
                }

                var newFilterDescriptor = this.CreateCopyOfActual();
                if (newFilterDescriptor.IsActive)
                {
                    addedFilters.Add(newFilterDescriptor);
                }
            }

            // When nothing would change the active filtering, neither hook is called.
            if (addedFilters.Count == 0 && removedFilters.Count == 0)
            {
                return;
            }

            // A cancelled change reloads the selection, value and case flag from the descriptor.
            if (this.CallFiltering(addedFilters, removedFilters))
            {
                this.RejectChanges();
                return;
            }

            // NOTE: Suspend, because notification is already sent when setting ColumnFilterDescriptor.FieldFilter.Filter1.Value in the following line.
            ((ISuspendNotifications)this.column.ColumnFilterDescriptor).SuspendNotifications();
            // AcceptChanges casts the selected operator, which the HasValue check at the top of
            // this method makes safe.
            if (this.HasChanges)
            {
                this.AcceptChanges();
            }
            ((ISuspendNotifications)this.column.ColumnFilterDescriptor).ResumeNotifications();

            // Filtered receives the same lists as Filtering, after notifications have resumed.
            this.CallFiltered(addedFilters, removedFilters);
        }

        /// <summary>
        /// Returns true when a Filtering handler cancelled the change.
        /// </summary>
        private bool CallFiltering(IEnumerable<IFilterDescriptor> added, IEnumerable<IFilterDescriptor> removed)
        {
            var args = this.column.CallFiltering(added, removed);
            return args.Cancel;
        }

        private void CallFiltered(IEnumerable<IFilterDescriptor> added, IEnumerable<IFilterDescriptor> removed)
        {
            this.column.CallFiltered(added, removed);
        }

        private void OnFilterDescriptorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Fields are written directly instead of through the setters, so syncing from the
            // descriptor never runs ApplyFilter.
            this.valueField = this.filterDescriptor.Value;
            this.OnPropertyChanged("Value");

            this.isCaseSensitive = this.filterDescriptor.IsCaseSensitive;
            this.OnPropertyChanged("IsCaseSensitive");

            this.SyncSelectedOperatorViewModelFieldWithFilterDescriptorOperator();
            this.RefreshEditorIsEnabled();
            this.RefreshFunnelFillVisibility();
        }

        private void OnTargetFiltersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Adding or removing the column's descriptor in TargetFilters changes IsActive, so the
            // funnel is refreshed.
            this.RefreshEditorIsEnabled();
            this.RefreshFunnelFillVisibility();
        }

        internal bool HasChanges
        {
            get
            {
                // Compares the descriptor with this view model. Value is compared by reference,
                // and an item with no operator is compared as the enum's default value.
                return this.filterDescriptor.Operator != this.SelectedOperatorViewModel.FilterOperator.GetValueOrDefault()
                    || this.filterDescriptor.Value != this.Value
                    || this.filterDescriptor.IsCaseSensitive != this.IsCaseSensitive;
            }
        }

        internal OperatorValueFilterDescriptorBase CreateCopyOfActual()
        {
            var copy = this.filterDescriptor.Copy();

            if (this.SelectedOperatorViewModel.IsReal)
            {
                // Items that are not real (clear, true, false) leave the copy with the
                // descriptor's own operator.
                copy.Operator = (FilterOperator)this.SelectedOperatorViewModel.FilterOperator;
            }

            copy.Value = this.Value;
            copy.IsCaseSensitive = this.IsCaseSensitive;

            return copy;
        }

        internal void AcceptChanges()
        {
            // Detached so the three writes below do not each trigger a resync of this view model
            // while it is partway through being copied.
            this.filterDescriptor.PropertyChanged -= this.OnFilterDescriptorPropertyChanged;

            this.filterDescriptor.Operator = (FilterOperator)this.SelectedOperatorViewModel.FilterOperator;
            this.filterDescriptor.Value = this.Value;
            this.filterDescriptor.IsCaseSensitive = this.IsCaseSensitive;

            this.filterDescriptor.PropertyChanged += this.OnFilterDescriptorPropertyChanged;
        }

        internal void RejectChanges()
        {
            // The selection is resynced first. The Value and IsCaseSensitive setters then run
            // ApplyFilter again against the reloaded state.
            this.SyncSelectedOperatorViewModelFieldWithFilterDescriptorOperator();
            this.Value = this.filterDescriptor.Value;
            this.IsCaseSensitive = this.filterDescriptor.IsCaseSensitive;
        }
    }
}
