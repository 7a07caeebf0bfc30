namespace Telerik.Windows.Controls.GridView
{
    using System;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Data;

    /// <summary>
    /// Represents the ViewModel of a single distinct value in a <see cref="ListBoxColumnFilterControl"/>'s checklist.
    /// </summary>
    public sealed class DistinctValueViewModel : ViewModelBase
    {
        private readonly Func<object, object> filteringDisplayFunc;
        private bool isActive;
        private bool originalIsActive;

        /// <summary>
        /// Initializes a new instance of the <see cref="DistinctValueViewModel"/> class.
        /// </summary>
        internal DistinctValueViewModel(OperatorValueFilterDescriptorBase filterDescriptor, Func<object, object> filteringDisplayFunc, bool originalIsActive)
        {
            if (filterDescriptor == null)
            {
                throw new ArgumentNullException("filterDescriptor");
            }

            this.FilterDescriptor = filterDescriptor;
            this.filteringDisplayFunc = filteringDisplayFunc;
            this.originalIsActive = originalIsActive;
            // UI state and the committed state start out the same, so HasChanges is false right
            // after construction.
            this.isActive = this.originalIsActive;
        }

        /// <summary>
        /// Gets or sets whether this distinct value is "symbolically" checked (i.e. checked in the UI)
        /// This is a temporary value and does not imply this distinct value is being used for filtering.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this.isActive;
            }

            set
            {
                if (value != this.IsActive)
                {
                    this.isActive = value;
                    this.OnPropertyChanged("IsActive");
                }
            }
        }

        /// <summary>
        /// Gets if this ViewModel has been modified
        /// </summary>
        public bool HasChanges
        {
            get
            {
                return this.isActive != this.originalIsActive;
            }
        }

        /// <summary>
        /// Gets the distinct value as displayed in the <see cref="ListBoxColumnFilterControl"/>, applying values converters if such are used.
        /// </summary>
        public object ConvertedValue
        {
            get
            {
                // With no display function the raw value is shown as is.
                object convertedValue = this.filteringDisplayFunc != null ? this.filteringDisplayFunc(this.RawValue) : this.RawValue;
                return convertedValue;
            }
        }

        /// <summary>
        /// Gets the distinct value as returned from the data source.
        /// </summary>
        public object RawValue
        {
            get
            {
                return this.FilterDescriptor.Value;
            }
        }

        internal OperatorValueFilterDescriptorBase FilterDescriptor
        {
            get;
            private set;
        }

        internal void RejectChanges()
        {
            // Puts the UI check back to the last accepted state and raises IsActive if it changed.
            this.IsActive = this.originalIsActive;
        }

        internal void AcceptChanges()
        {
            // Makes the current check the new baseline, so HasChanges turns false.
            this.originalIsActive = this.IsActive;
        }
    }
}
