using System;

namespace Telerik.Windows.Controls.AxisScale
{
    /// <summary>
    /// Options of the axis scale builder.
    /// </summary>
    [Flags]
    public enum AxisScaleOptions
    {
        None = 0,
        IncludeZeroInRange = 1,
        AlignTicksToZero = 2,
        ZeroAlign = IncludeZeroInRange | AlignTicksToZero
    }
}
