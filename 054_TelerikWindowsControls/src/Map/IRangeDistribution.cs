/*
 * Contract for splitting a span from minValue to maxValue into MapRange items for a given tick
 * mark count.
 */
using System.Collections.Generic;

namespace Telerik.Windows.Controls.Map
{
    public interface IRangeDistribution
    {
        IEnumerable<MapRange> Create(double minValue, double maxValue, int tickMarkCount);
    }
}
