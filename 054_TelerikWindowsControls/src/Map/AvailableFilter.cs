namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Defines what filters are available for a spatual data source.
    /// </summary>
    public class AvailableFilter
    {
        /// <summary>
        /// Gets or sets the ID of the available filter.
        /// </summary>
        public int PropertyId
        {
            // A numeric identifier paired with PropertyName.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the property name.
        /// </summary>
        public string PropertyName
        {
            get;
            set;
        }
    }
}
