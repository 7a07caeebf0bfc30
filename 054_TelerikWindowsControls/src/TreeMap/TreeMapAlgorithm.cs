using System.Collections.Generic;
using System.Windows;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Represents the base for all available algorithm with which the tree map calculates the rectangles or tiles how to present its data.
    /// </summary>
    public abstract class TreeMapAlgorithm
    {
        /// <summary>
        /// The internal constructor limits subclasses to this assembly, so the algorithms shown
        /// here are the only ones.
        /// </summary>
        internal TreeMapAlgorithm()
        {
        }

        /// <summary>
        /// Calculates the rectangles that represents the data and fits the specified available size.
        /// </summary>
        /// <param name="data">The data to be represent.</param>
        /// <param name="availableSize">The available size that the rectangles should fit in.</param>
        /// <returns>List containing the rectangles that fits the specified data and available size.</returns>
        public abstract IList<Rect> CalculateRectangles(IEnumerable<double> data, Size availableSize);
    }
}
