using System.Windows;

namespace Telerik.Windows.Controls.Timeline
{
    /// <summary>
    /// An interface that defines the properties that a selection region needs to implement.
    /// </summary>
    public interface ISelectionRegion
    {
        /// <summary>
        /// Gets the first point (where the selection has been started from).
        /// </summary>
        Point OriginPoint { get; }

        /// <summary>
        /// Gets the currently selected point, which is the last point passed over from the visualization selection.
        /// </summary>
        Point CurrentPoint { get; }
    }
}
