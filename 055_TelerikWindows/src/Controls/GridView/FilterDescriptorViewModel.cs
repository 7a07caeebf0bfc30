/*
 * Keeps a working copy of a descriptor's operator, value and case flag, so edits stay off the
 * descriptor until AcceptChanges writes them back or RejectChanges reloads them. HasChanges
 * compares the working copy with the descriptor. PopulateAddedAndRemovedFieldFilters turns a
 * pending edit into descriptor copies for the removed and added lists. The Value setter normalizes
 * input against the descriptor's DataType before storing it.
 */
namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;
    using Telerik.Windows.Data;

    /// <summary>
    /// This class implements a presentation model that wraps an <see cref="OperatorValueFilterDescriptorBase"/>.
    /// Exposes a transactional interface with filter descriptors through the HasChanges/AcceptChanges/RejectChanges members.
    /// </summary>
    public sealed class FilterDescriptorViewModel : ViewModelBase
    {
        /// <summary>
        /// The descriptor being edited; among this class's members only AcceptChanges writes to it.
        /// </summary>
        private readonly OperatorValueFilterDescriptorBase filterDescriptor;

        /// <summary>
        /// Empty when the one-argument constructor is used.
        /// </summary>
        private readonly IEnumerable<object> distinctValues;

        private FilterOperator filterOperator;

        private object valueField;
        private bool isCaseSensitive;

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterDescriptorViewModel"/> class.
        /// </summary>
        public FilterDescriptorViewModel(OperatorValueFilterDescriptorBase filterDescriptor)
            : this(filterDescriptor, Enumerable.Empty<object>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterDescriptorViewModel"/> class.
        /// </summary>
        public FilterDescriptorViewModel(OperatorValueFilterDescriptorBase filterDescriptor, IEnumerable<object> distinctValues)
        {
            this.filterDescriptor = filterDescriptor;
            this.distinctValues = distinctValues;

            // A snapshot of the descriptor's state at construction. Later changes to the
            // descriptor are not picked up until RejectChanges runs.
            this.filterOperator = filterDescriptor.Operator;
            this.valueField = filterDescriptor.Value;
            this.isCaseSensitive = filterDescriptor.IsCaseSensitive;
        }

        /// <summary>
        /// Gets the distinct values of the bound column.
        /// In the FilterValue scenario these values should be
        /// displayed in the Value editor.
        /// </summary>
        public IEnumerable<object> RawDistinctValues
        {
            get
            {
                return this.distinctValues;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="OperatorValueFilterDescriptorBase.Operator"/>.
        /// </summary>
        public FilterOperator Operator
        {
            get
            {
                return this.filterOperator;
            }
            set
            {
                if (value != this.filterOperator)
                {
                    this.filterOperator = value;
                    this.OnPropertyChanged("Operator");
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="OperatorValueFilterDescriptorBase.Value"/>.
        /// </summary>
        public object Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                // Reference inequality, so a newly boxed equal value still counts as a new value.
                if (this.valueField != value)
                {
                    if (value == OperatorValueFilterDescriptorBase.UnsetValue)
                    {
                        this.valueField = OperatorValueFilterDescriptorBase.UnsetValue;
                    }
                    else if (this.filterDescriptor.DataType == null)
                    {
                        this.valueField = value;
                    }
                    else if (IsNullOrAnEmptyString(value))
                    {
                        // Example: "" for an int column becomes UnsetValue, while for an int? or
                        // string column it becomes null.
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
                        // If TryConvert fails, a localized FormatException is thrown and the
                        // stored value stays as it was.
                        var conversionSucceeded = value.TryConvert(this.filterDescriptor.DataType, out convertedValue);

                        if (conversionSucceeded)
                        {
                            this.valueField = convertedValue;
                        }
                        else
                        {
                            var formatExceptionMsg = LocalizationManager.GetString("FilterEditorFormatExceptionMessage");

                            throw new FormatException(formatExceptionMsg);
                        }
                    }

                    // Only the notification is raised; nothing reaches the descriptor until
                    // AcceptChanges.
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
                if (value != this.isCaseSensitive)
                {
                    this.isCaseSensitive = value;
                    this.OnPropertyChanged("IsCaseSensitive");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the filter is active.
        /// </summary>
        public bool IsActive
        {
            get
            {
                // Reflects the descriptor as it is, not the pending edits.
                return this.filterDescriptor.IsActive;
            }
        }

        internal bool HasChanges
        {
            get
            {
                // Value is compared by reference, like the Value setter.
                return this.filterDescriptor.Operator != this.Operator || this.filterDescriptor.Value != this.Value
                    || this.filterDescriptor.IsCaseSensitive != this.IsCaseSensitive;
            }
        }

        /// <summary>
        /// Only null and "" count; a string of spaces is not empty.
        /// </summary>
        internal static bool IsNullOrAnEmptyString(object obj)
        {
            if (obj == null)
            {
                return true;
            }

            return obj is string && String.IsNullOrEmpty((string)obj);
        }

        /// <summary>
        /// Example: an active descriptor with Contains "a" edited to Contains "b" adds a copy of
        /// the old state to removedFilters and a copy of the new state to addedFilters. An edit
        /// that makes the filter inactive only adds to removedFilters.
        /// </summary>
        internal static void PopulateAddedAndRemovedFieldFilters(FilterDescriptorViewModel filter, ref List<IFilterDescriptor> addedFilters, ref List<IFilterDescriptor> removedFilters)
        {
            if (filter.HasChanges)
            {
                if (filter.IsActive)
                {
                    removedFilters.Add(filter.CreateCopyOfOriginal());
                }

                var newFilterDescriptor = filter.CreateCopyOfActual();
                if (newFilterDescriptor.IsActive)
                {
                    addedFilters.Add(filter.CreateCopyOfActual());
                }
            }
        }

        internal OperatorValueFilterDescriptorBase CreateCopyOfOriginal()
        {
            // A copy of the descriptor's unedited state.
            return this.filterDescriptor.Copy();
        }

        internal OperatorValueFilterDescriptorBase CreateCopyOfActual()
        {
            var copy = this.filterDescriptor.Copy();

            copy.Operator = this.Operator;
            copy.Value = this.Value;
            copy.IsCaseSensitive = this.IsCaseSensitive;

            return copy;
        }

        internal void AcceptChanges()
        {
            // Each write goes to the descriptor, which may raise its own change notifications.
            this.filterDescriptor.Operator = this.Operator;
            this.filterDescriptor.Value = this.Value;
            this.filterDescriptor.IsCaseSensitive = this.IsCaseSensitive;
        }

        internal void RejectChanges()
        {
            // Runs through the setters, so every value that differs raises its notification and
            // the value is normalized again.
            this.Operator = this.filterDescriptor.Operator;
            this.Value = this.filterDescriptor.Value;
            this.IsCaseSensitive = this.filterDescriptor.IsCaseSensitive;
        }
    }
}
