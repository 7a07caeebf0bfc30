/*
 * A collection type that accepts only LayoutStrategyBase instances and adds no behaviour.
 */
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.TreeMap
{
    public sealed class LayoutStrategyCollection : DependencyObjectCollection<LayoutStrategyBase>
    {
        public LayoutStrategyCollection()
        {
        }
    }
}
