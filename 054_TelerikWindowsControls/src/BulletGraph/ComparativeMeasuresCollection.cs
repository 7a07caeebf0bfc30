using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.BulletGraph
{
    /// <summary>
    /// Represent collection with <see cref="ComparativeMeasure" /> instances.
    /// </summary>
    public class ComparativeMeasuresCollection : DependencyObjectCollection<ComparativeMeasure>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ComparativeMeasuresCollection" /> class.
        /// </summary>
        public ComparativeMeasuresCollection()
        {
        }
    }
}
