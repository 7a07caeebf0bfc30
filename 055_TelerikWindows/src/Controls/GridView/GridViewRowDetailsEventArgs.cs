using System;
using System.Windows;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents the data for the RowDetailsVisibilityChanged event.
    /// </summary>
    public class GridViewRowDetailsEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the GridViewRowDetailsEventArgs class.
        /// </summary>
        public GridViewRowDetailsEventArgs(GridViewRow row, FrameworkElement detailsElement)
        {
            // The row and details element are stored as given; neither is checked for null here.
            this.Row = row;
            this.DetailsElement = detailsElement;
        }

        /// <summary>
        /// Gets the visual element that represents the details for the row.
        /// </summary>
        public FrameworkElement DetailsElement { get; private set; }

        /// <summary>
        /// Gets the row whose details element's visibility has changed.
        /// </summary>
        public GridViewRow Row { get; private set; }

        /// <summary>
        /// Gets the visibility to which the details element was changed.
        /// </summary>
        public Visibility? Visibility
        {
            get
            {
                // Visibility is read live from the row's details provider at the time of the call,
                // so a handler reading it later may see a newer value; null means there is no row
                // or no provider.
                if (this.Row != null && this.Row.DetailsProvider != null)
                {
                    return this.Row.DetailsProvider.Visibility;
                }

                return null;
            }
        }
    }
}
