/*
 * Base class for layout strategies. Each subclass supplies a TreeMapAlgorithm; Apply stores it on
 * a tree map item through TreeMapPanel's layout algorithm attached property, and Clear removes it
 * again. Null items are ignored.
 */
using System.ComponentModel;

namespace Telerik.Windows.Controls.TreeMap
{
    [TypeConverter(typeof(LayoutStrategyConverter))]
    public abstract class LayoutStrategyBase : MappingBase
    {
        internal abstract TreeMapAlgorithm Algorithm
        {
            get;
        }

        /// <summary>
        /// Because the constructor is internal, only types in this assembly can derive from the
        /// class.
        /// </summary>
        internal LayoutStrategyBase()
        {
        }

        /// <summary>
        /// Returns the concrete type name, for example "SquarifiedStrategy".
        /// </summary>
        public override string ToString()
        {
            return this.GetType().Name;
        }

        internal override void Apply(RadTreeMapItem item)
        {
            if (item == null)
            {
                return;
            }

            TreeMapPanel.SetLayoutAlgorithm(item, this.Algorithm);
        }

        internal override void Clear(RadTreeMapItem item)
        {
            if (item == null)
            {
                return;
            }

            item.ClearValue(TreeMapPanel.LayoutAlgorithmProperty);
        }
    }
}
