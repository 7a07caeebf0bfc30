/*
 * A layout strategy with no settings. It hands a single SquarifiedAlgorithm, created once per
 * strategy instance, to every tree map item it is applied to.
 */
using System.Windows;

namespace Telerik.Windows.Controls.TreeMap
{
    public sealed class SquarifiedStrategy : LayoutStrategyBase
    {
        private TreeMapAlgorithm algorithm;

        public SquarifiedStrategy()
        {
            this.algorithm = new SquarifiedAlgorithm();
        }

        internal override TreeMapAlgorithm Algorithm
        {
            get
            {
                return this.algorithm;
            }
        }
    }
}
