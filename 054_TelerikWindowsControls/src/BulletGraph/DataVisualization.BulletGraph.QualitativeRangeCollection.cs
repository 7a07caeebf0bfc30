/*
 * Adds nothing to the base DependencyObjectCollection beyond fixing its item type to
 * QualitativeRange.
 */
namespace Telerik.Windows.Controls.BulletGraph
{
    using Telerik.Windows.Data;

    /// <summary>
    /// Represents a <see cref="DependencyObjectCollection{QualitativeRange}"/>.
    /// </summary>
    public class QualitativeRangeCollection : DependencyObjectCollection<QualitativeRange>
    {
        public QualitativeRangeCollection()
        {
        }
    }
}
