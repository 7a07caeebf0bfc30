/*
 * Computes the four corner points of the straight bar drawn for a LinearScale. The constructor
 * copies Min, Max, StartWidth and EndWidth into the BarParameters passed to the base class.
 * CalculateGeometryParams then takes the half-thickness at Min and at Max from GetScaleAxisOffset
 * and the along-bar positions from the scale's GetObjectValuePosition, so the bar's ends match
 * where objects for Min and Max are placed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Gauge
{
    internal class LinearScaleGeometry : LinearBarGeometry
    {
        public LinearScaleGeometry(LinearScale linearScale)
            : base(
                linearScale,
                new BarParameters() { EndWidth = linearScale.EndWidth, Max = linearScale.Max, Min = linearScale.Min, StartWidth = linearScale.StartWidth })
        {
        }

        protected override void CalculateGeometryParams()
        {
            // minAxis and maxAxis are distances from the center line to each side, so the bar
            // tapers when they differ.
            double minAxis = this.GetScaleAxisOffset(this.Scale.Min, this.Scale.Max, this.Scale.Min);
            double maxAxis = this.GetScaleAxisOffset(this.Scale.Min, this.Scale.Max, this.Scale.Max);

            double minPosition = this.Scale.GetObjectValuePosition(this.Scale.Min);
            double maxPosition = this.Scale.GetObjectValuePosition(this.Scale.Max);
            // Example, vertical unreversed: CellSize.Width 100 and RelativeX 0.5 give axisPosition
            // 50. With minAxis 2 and maxAxis 6, the bottom corners sit at X 48 and 52 and the top
            // corners at 44 and 56.
            if (this.Scale.Orientation == Orientation.Vertical)
            {
                double axisPosition = this.Scale.CellSize.Width * this.Scale.RelativeX;
                
                if (this.Scale.IsReversed)
                {
                    this.TopLeft = new Point(axisPosition - minAxis, minPosition);
                    this.TopRight = new Point(axisPosition + minAxis, minPosition);
                    this.BottomLeft = new Point(axisPosition - maxAxis, maxPosition);
                    this.BottomRight = new Point(axisPosition + maxAxis, maxPosition);
                }
                else
                {
                    this.BottomLeft = new Point(axisPosition - minAxis, minPosition);
                    this.BottomRight = new Point(axisPosition + minAxis, minPosition);
                    this.TopLeft = new Point(axisPosition - maxAxis, maxPosition);
                    this.TopRight = new Point(axisPosition + maxAxis, maxPosition);
                }
            }
            else
            {
                double axisPosition = this.Scale.CellSize.Height * this.Scale.RelativeY;
                
                // Reversed horizontal puts Max at the smaller X, so Max feeds the left corners.
                // Given non-negative axis offsets, every branch gives the Left corners the smaller
                // X and the Top corners the smaller Y.
                if (this.Scale.IsReversed)
                {
                    this.TopLeft = new Point(maxPosition, axisPosition - maxAxis);
                    this.TopRight = new Point(minPosition, axisPosition - minAxis);
                    this.BottomLeft = new Point(maxPosition, axisPosition + maxAxis);
                    this.BottomRight = new Point(minPosition, axisPosition + minAxis);
                }
                else
                {
                    this.BottomLeft = new Point(minPosition, axisPosition + minAxis);
                    this.BottomRight = new Point(maxPosition, axisPosition + maxAxis);
                    this.TopLeft = new Point(minPosition, axisPosition - minAxis);
                    this.TopRight = new Point(maxPosition, axisPosition - maxAxis);
                }
            }
        }
    }
}
