using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents the view model for a <see cref="PathSegmentData"/> object. 
    /// </summary>
    public class MapPathSegmentView : Freezable
    {
        /// <summary>
        /// Gets the <see cref="PathSegmentData"/> object underlying this object.
        /// </summary>
        public PathSegmentData SegmentData { get; protected set; }

        /// <summary>
        /// Creates a new instance of the <see cref="MapPathSegmentView"/> class. 
        /// </summary>
        /// <returns>Returns the created instance.</returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable needs this factory for cloning and freezing; a clone starts with
            // SegmentData unset.
            return new MapPathSegmentView();
        }
    }
}
