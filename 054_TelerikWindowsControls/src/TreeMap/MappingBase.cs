/*
 * Abstract base for mappings whose subclasses apply values to a RadTreeMapItem and clear them from
 * it, each optionally holding a MarkerBase, which itself declares no members.
 */
namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// The base class for all mapping types.
    /// </summary>
    public abstract class MappingBase : InheritanceContextPropagator
    {
        internal MappingBase()
        {
        }
        internal MarkerBase Marker { get; set; }
        internal abstract void Apply(RadTreeMapItem item);
        internal abstract void Clear(RadTreeMapItem item);

        /// <summary>
        /// Empty by default, so subclasses override it only when an item needs preparing.
        /// </summary>
        internal virtual void Prepare(RadTreeMapItem item)
        {
        }
    }

    internal abstract class MarkerBase
    {
        protected MarkerBase()
        {
        }
    }
}
