namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Base class for the filters used during geocoding.
    /// </summary>
    public abstract class FilterBase
    {
        /// <summary>
        /// Initializes a new instance of the FilterBase class.
        /// </summary>
        protected FilterBase()
        {
        }
    }
}
