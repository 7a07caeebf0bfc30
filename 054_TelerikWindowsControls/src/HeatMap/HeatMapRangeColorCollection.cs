using System.Windows;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Represents a strongly-typed collection of HeatMapRangeColor objects.
    /// </summary>
    public sealed class HeatMapRangeColorCollection : DependencyObjectItemCollection<HeatMapRangeColor>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HeatMapRangeColorCollection"/> class.
        /// </summary>
        public HeatMapRangeColorCollection()
            : base()
        {
        }
    }
}
