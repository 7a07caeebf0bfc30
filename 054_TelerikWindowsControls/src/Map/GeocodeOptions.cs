namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents the configuration used during geocoding.
    /// </summary>
    public class GeocodeOptions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GeocodeOptions"/> class.
        /// </summary>
        public GeocodeOptions()
        {
          // Default result limit of five.
          this.Count = 5;
          // Filters has a private setter; callers add to this collection instead of replacing it.
          this.Filters = new FilterBaseCollection();
        }

        public int Count { get; set; }
        
        public FilterBaseCollection Filters { get; private set; }
    }
}
