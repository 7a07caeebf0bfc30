namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Provides data for PropertyGrid BeginningEdit event.
    /// </summary>
    public class PropertyGridBeginningEditEventArgs : CancelRoutedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the PropertyGridBeginningEditEventArgs class.
        /// </summary>
        public PropertyGridBeginningEditEventArgs()
        {
        }

        /// <summary>
        /// Gets the PropertyGridField for which update to edit mode is requested.
        /// </summary>
        public PropertyGridField Field
        {
            // Assigned by the grid before the event is raised; the parameterless constructor
            // leaves it null.
            get;
            internal set;
        }
    }
}
