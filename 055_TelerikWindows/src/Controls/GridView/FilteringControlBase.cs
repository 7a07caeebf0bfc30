using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Provides the base class that should be used when implementing a custom Filtering control.
    /// </summary>
    /// <seealso cref="System.Windows.Controls.Control" />
    /// <seealso cref="Telerik.Windows.Controls.GridView.IFilteringControl" />
    public abstract class FilteringControlBase : Control, IFilteringControl
    {
        /// <summary>
        /// Identifies the <see cref="IsActive"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(FilteringControlBase), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets a value indicating whether this instance is active and its indicators are visible.
        /// </summary>
        /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
        public bool IsActive
        {
            // Defaults to false; derived templates use it to show that a filter is applied on the
            // column.
            get
            {
                return (bool)GetValue(FilteringControlBase.IsActiveProperty);
            }
            set
            {
                SetValue(FilteringControlBase.IsActiveProperty, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FilteringControlBase"/> class.
        /// </summary>
        protected FilteringControlBase()
        {
        }

        /// <summary>
        /// Prepares this instance for usage.
        /// </summary>
        /// <param name="columnToPrepare">The column to which filtering is applied.</param>
        public abstract void Prepare(GridViewColumn columnToPrepare);
    }
}
