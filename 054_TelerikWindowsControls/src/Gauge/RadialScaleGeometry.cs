/*
 * Sets the outer and inner radii of the ring band drawn for a RadialScale, after copying Min, Max
 * and both widths into BarParameters at construction.
 */
using System.Windows;

namespace Telerik.Windows.Controls.Gauge
{
    internal class RadialScaleGeometry : RadialBarGeometry
    {
        public RadialScaleGeometry(RadialScale radialScale)
            : base(
                radialScale,
                new BarParameters() { EndWidth = radialScale.EndWidth, Max = radialScale.Max, Min = radialScale.Min, StartWidth = radialScale.StartWidth })
        {
        }

        protected override void CalculateGeometryParams()
        {
            // Radius scales CellSize.Width and falls back to 1 when not positive. Example: width
            // 100, Radius 0.9, StartWidth 0.05 and EndWidth 0.15 give an outer radius of 90 and
            // inner radii of 85 and 75; a NaN EndWidth keeps the band even.
            this.StartOuterRadius = this.CellSize.Width * (this.Scale.Radius > 0 ? this.Scale.Radius : 1);
            this.EndOuterRadius = this.StartOuterRadius;

            double startWidth = this.Scale.StartWidth;
            double endWidth = double.IsNaN(this.Scale.EndWidth) ? startWidth : this.Scale.EndWidth;
            this.StartInnerRadius = this.StartOuterRadius - (this.CellSize.Width * startWidth);
            this.EndInnerRadius = this.StartOuterRadius - (this.CellSize.Width * endWidth);
        }
    }
}
