namespace Telerik.Windows.Controls.Map
{
    using System;

    /// <summary>
    /// Occurs after the selection rectangle has changed.
    /// </summary>
    public class SelectionRectangleChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The bounding rect of the selection rectangle.
        /// </summary>
        private LocationRect rect;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionRectangleChangedEventArgs" /> class.
        /// </summary>
        /// <param name="selectionRect">The bounding rect of the selection rectangle.</param>
        public SelectionRectangleChangedEventArgs(LocationRect selectionRect)
        {
            // LocationRect is a struct, so this stores a copy of the rectangle.
            this.rect = selectionRect;
        }

        /// <summary>
        /// Gets the geographical coverage of the selection rectangle.
        /// </summary>
        public LocationRect Rect
        {
            get
            {
                return this.rect;
            }
        }
    }
}
