/*
 * Carries the scale range, start and end widths, location and offset that SetBarPathGeometry hands
 * to the radial or linear bar geometry builders.
 */
using System.Windows;

namespace Telerik.Windows.Controls.Gauge
{
    internal class BarParameters
    {
        public double EndWidth { get; set; }

        public ScaleObjectLocation Location { get; set; }

        public double Max { get; set; }

        public double Min { get; set; }

        public GaugeMeasure Offset { get; set; }

        public double StartWidth { get; set; }
    }
}
