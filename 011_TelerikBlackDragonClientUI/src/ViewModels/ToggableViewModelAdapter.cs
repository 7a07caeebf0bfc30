namespace Telerik.BlackDragon.Client.UI.ViewModels
{
    using System.ComponentModel;

    /// <summary>
    /// An adapter class for creating view models from other view models that add the IsEnabled property.
    /// </summary>
    public class ToggableViewModelAdapter<TValue> : NotificationObject
        where TValue : INotifyPropertyChanged
    {
        /// <summary>
        /// Fixed at construction; only IsEnabled can change.
        /// </summary>
        private readonly TValue value;
        private bool isEnabled;

        /// <summary>
        /// Gets the value.
        /// </summary>
        public TValue Value
        {
            get
            {
                return this.value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the value is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }

            set
            {
                if (this.isEnabled != value)
                {
                    this.isEnabled = value;
                    this.RaisePropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToggableViewModelAdapter{T}" /> class.
        /// </summary>
        /// <param name="value">The value.</param>
        public ToggableViewModelAdapter(TValue value)
            : this(value, false)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToggableViewModelAdapter{T}" /> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="isEnabled">If set to true the value is enabled.</param>
        public ToggableViewModelAdapter(TValue value, bool isEnabled)
        {
            this.value = value;
            // Goes through the setter, so passing true raises a change notification during
            // construction.
            this.IsEnabled = isEnabled;
        }
    }
}
