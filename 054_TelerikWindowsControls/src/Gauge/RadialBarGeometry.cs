/*
 * Builds a closed path for an annular bar around the scale's center, whose inner and outer radii
 * change with angle between the bar's Min and Max. The constructor works out the center in pixels
 * and the bar's start and end angles in radians. It then sets the four edge radii according to the
 * bar's location and derives InnerArcRadius and InnerMinRadius from them. GetGeometry converts a
 * value sub-range to angles and traces the outer edge forward and the inner edge back. Where a
 * radius varies, each edge is approximated with ten arcs.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Gauge
{
	internal class RadialBarGeometry
	{
		#region Constructors

		public RadialBarGeometry(RadialScale radialScale, BarParameters barParams)
		{
			this.Scale = radialScale;
			this.barParams = barParams;
			if (double.IsNaN(this.barParams.EndWidth))
			{
				this.barParams.EndWidth = this.barParams.StartWidth;
			}
			this.CellSize = radialScale.CellSize;

			// The relative center is scaled by the parent size. For example, parent 200×100 with
			// center (0.5, 1) gives (100, 100).
			this.geometryCenter = new Point(radialScale.ParentSize.Width * radialScale.Center.X, radialScale.ParentSize.Height * radialScale.Center.Y);
			// Degrees are converted to radians. These two angles fix the span over which the radii
			// are interpolated, whatever sub-range is later drawn.
			this.barStartAngle = radialScale.GetAngleByValue(this.barParams.Min) * Math.PI / 180.0;
			this.barEndAngle = radialScale.GetAngleByValue(this.barParams.Max) * Math.PI / 180.0;

			// Must run before the next two lines, which read the inner radii it sets.
			CalculateGeometryParams();
			// The mean inner radius, used as the arc size when the inner edge of a drawn range has
			// constant radius.
			this.InnerArcRadius = (this.StartInnerRadius + this.EndInnerRadius) / 2.0;
			this.InnerMinRadius = Math.Min(this.StartInnerRadius, this.EndInnerRadius);
		}
		#endregion

		#region Properties

		internal double EndInnerRadius { get; set; }
		internal double EndOuterRadius { get; set; }

		internal Point Center
		{
			get
			{
				return this.geometryCenter;
			}
		}

		internal double InnerArcRadius { get; set; }
		internal double InnerMinRadius { get; set; }
		internal double StartInnerRadius { get; set; }
		internal double StartOuterRadius { get; set; }

		protected Size CellSize { get; set; }
		protected RadialScale Scale { get; set; }

		#endregion

		#region Public Methods


		#region Geometry
		/// <summary>
		/// The second angle is the end of the sweep, not its length. The large-arc flag is set when
		/// the two angles are more than π apart.
		/// </summary>
		public System.Windows.Media.Geometry GetGeometry(double minValue, double maxValue)
		{
			double startAngle = this.Scale.GetAngleByValue(minValue) * Math.PI / 180.0;
			double sweepAngle = this.Scale.GetAngleByValue(maxValue) * Math.PI / 180.0;
			bool isLargeArc = (Math.Abs(sweepAngle - startAngle) > Math.PI);
			return this.GetGeometry(startAngle, sweepAngle, isLargeArc);
		}

		/// <summary>
		/// Gets the inner radius of the bar at the given value.
		/// </summary>
		public double GetRadius(double minValue, double maxValue, double value)
		{
			double startAngle = this.Scale.GetAngleByValue(minValue);
			double sweepAngle = this.Scale.GetAngleByValue(maxValue);
			double valueAngle = this.Scale.GetAngleByValue(value);
			return this.GetRadiusByAngle(startAngle, sweepAngle, valueAngle);
		}
		#endregion

		#endregion Public Methods

		#region Protected Methods
		/// <summary>
		/// Locations fall into three groups by how the radius from GetObjectRadius is used. Any
		/// other location leaves every radius at zero. For example, Inside with cell width 100 and
		/// StartWidth 0.1 puts the start inner radius 10 below the start outer radius.
		/// </summary>
		protected virtual void CalculateGeometryParams()
		{
			switch (this.barParams.Location)
			{
				default:
					return;
				case ScaleObjectLocation.OverOutside:
				case ScaleObjectLocation.CenterInside:
				case ScaleObjectLocation.Inside:
					// The object radius, asked for with zero width, is taken as the outer edge, so
					// the bar grows inward.
					this.StartOuterRadius = this.Scale.GetObjectRadius(this.barParams.Location, this.barParams.Offset, this.barParams.Min, 0);
					this.EndOuterRadius = this.Scale.GetObjectRadius(this.barParams.Location, this.barParams.Offset, this.barParams.Max, 0);
					this.StartInnerRadius = this.StartOuterRadius - this.CellSize.Width * this.barParams.StartWidth;
					this.EndInnerRadius = this.EndOuterRadius - this.CellSize.Width * this.barParams.EndWidth;
					return;
				case ScaleObjectLocation.OverCenter:
					// Here the bar's width is passed in, so the returned outer edge can depend on
					// thickness; the inner edge is then one width in from it.
					this.StartOuterRadius = this.Scale.GetObjectRadius(this.barParams.Location, this.barParams.Offset, this.barParams.Min, this.CellSize.Width * this.barParams.StartWidth);
					this.EndOuterRadius = this.Scale.GetObjectRadius(this.barParams.Location, this.barParams.Offset, this.barParams.Max, this.CellSize.Width * this.barParams.EndWidth);
					this.StartInnerRadius = this.StartOuterRadius - this.CellSize.Width * this.barParams.StartWidth;
					this.EndInnerRadius = this.EndOuterRadius - this.CellSize.Width * this.barParams.EndWidth;
					return;
				case ScaleObjectLocation.Outside:
				case ScaleObjectLocation.OverInside:
				case ScaleObjectLocation.CenterOutside:
					// The object radius is taken as the inner edge, so the bar grows outward.
					this.StartInnerRadius = this.Scale.GetObjectRadius(this.barParams.Location, this.barParams.Offset, this.barParams.Min, 0);
					this.EndInnerRadius = this.Scale.GetObjectRadius(this.barParams.Location, this.barParams.Offset, this.barParams.Max, 0);
					this.StartOuterRadius = this.StartInnerRadius + this.CellSize.Width * this.barParams.StartWidth;
					this.EndOuterRadius = this.EndInnerRadius + this.CellSize.Width * this.barParams.EndWidth;
					return;
			}
		}

		#endregion Protected Methods

		#region Private Methods

		/// <summary>
		/// Gets the geometry for given angles.
		/// </summary>
		private System.Windows.Media.Geometry GetGeometry(double startAngle, double endAngle, bool isLargeArc)
		{
			// Each varying edge is split into ten equal angular steps of size bit.
			double numberOfLines = 10;
			double bit = (endAngle - startAngle) / numberOfLines;
			// Radii are interpolated over the bar's full angle span and then sampled at the
			// sub-range's angles.
			double startRadius = this.GetRadiusByAngle(this.barStartAngle, this.barEndAngle, startAngle);
			double endRadius = this.GetRadiusByAngle(this.barStartAngle, this.barEndAngle, endAngle);
			double startOuterRadius = this.GetOuterRadiusByAngle(this.barStartAngle, this.barEndAngle, startAngle);
			double endOuterRadius = this.GetOuterRadiusByAngle(this.barStartAngle, this.barEndAngle, endAngle);

			PathGeometry pathGeometry = new PathGeometry();
			PathFigure pathFigure = new PathFigure();
			// The path starts on the inner edge at startAngle, then runs a radial line out to the
			// outer edge.
			pathFigure.StartPoint = new Point(this.geometryCenter.X + startRadius * Math.Cos(startAngle), this.geometryCenter.Y + startRadius * Math.Sin(startAngle));
			pathFigure.Segments.Add(new LineSegment(new Point(this.geometryCenter.X + startOuterRadius * Math.Cos(startAngle), this.geometryCenter.Y + startOuterRadius * Math.Sin(startAngle)), true));
			// With different outer radii at the two ends, each of the ten arcs uses the mean
			// radius of its endpoints. For example, 100 to 120 in steps of 2 gives a first arc of
			// radius 101 from 100 to 102.
			if (startOuterRadius != endOuterRadius)
			{
				for (int i = 0; i < numberOfLines; i++)
				{
					double outerRadiusStart = this.GetOuterRadiusByAngle(this.barStartAngle, this.barEndAngle, startAngle + i * bit);
					double outerRadiusEnd = this.GetOuterRadiusByAngle(this.barStartAngle, this.barEndAngle, startAngle + (i + 1) * bit);
					double radius = (outerRadiusStart + outerRadiusEnd) / 2;
					// Each step is a tenth of the span, so this flag is true only when the span
					// exceeds 10π.
					bool isLarge = Math.Abs(startAngle + i * bit - (startAngle + (i + 1) * bit)) > Math.PI;
					radius = Math.Max(radius, 0);
					pathFigure.Segments.Add(new ArcSegment(
						new Point(this.geometryCenter.X + outerRadiusEnd * Math.Cos(startAngle + (i + 1) * bit), this.geometryCenter.Y + outerRadiusEnd * Math.Sin(startAngle + (i + 1) * bit)),
						new Size(radius, radius),
						0.0,
						isLarge,
						startAngle + i * bit < startAngle + (i + 1) * bit ? SweepDirection.Clockwise : SweepDirection.Counterclockwise,
						true));
				}
			}
			else
			{
				// Constant outer radius: one arc reaches endAngle. Clockwise is used when the
				// angle increases, matching WPF's y-down coordinates.
				double radius = Math.Max(startOuterRadius, 0);
				pathFigure.Segments.Add(new ArcSegment(new Point(this.geometryCenter.X + startOuterRadius * Math.Cos(endAngle), this.geometryCenter.Y + startOuterRadius * Math.Sin(endAngle)), new Size(radius, radius), 0, isLargeArc, startAngle < endAngle ? SweepDirection.Clockwise : SweepDirection.Counterclockwise, true));
			}
			// A radial line crosses from the outer edge in to the inner edge at endAngle.
			pathFigure.Segments.Add(new LineSegment(new Point(this.geometryCenter.X + endRadius * Math.Cos(endAngle), this.geometryCenter.Y + endRadius * Math.Sin(endAngle)), true));
			if (startRadius != endRadius)
			{
				// The inner edge is traced backwards from endAngle to startAngle, so the sweep
				// directions are the reverse of the outer loop.
				for (int i = (int)numberOfLines; i > 0; i--)
				{
					double innerRadiusEnd = this.GetRadiusByAngle(this.barStartAngle, this.barEndAngle, startAngle + i * bit);
					double innerRadiusStart = this.GetRadiusByAngle(this.barStartAngle, this.barEndAngle, startAngle + (i - 1) * bit);

					double radius = (innerRadiusEnd + innerRadiusStart) / 2;
					bool isLarge = Math.Abs(startAngle + i * bit - (startAngle + (i - 1) * bit)) > Math.PI;
					radius = Math.Max(radius, 0);
					pathFigure.Segments.Add(new ArcSegment(
						new Point(this.geometryCenter.X + innerRadiusStart * Math.Cos(startAngle + (i - 1) * bit), this.geometryCenter.Y + innerRadiusStart * Math.Sin(startAngle + (i - 1) * bit)),
						new Size(radius, radius),
						0.0,
						isLarge,
						startAngle + i * bit > startAngle + (i - 1) * bit ? SweepDirection.Counterclockwise : SweepDirection.Clockwise,
						true));
				}
			}
			else
			{
				// Constant inner radius: one arc runs back to the start point. Its size is
				// InnerArcRadius clamped at zero, and its direction is opposite to the outer arc.
				double radius = Math.Max(this.InnerArcRadius, 0);
				pathFigure.Segments.Add(new ArcSegment(new Point(this.geometryCenter.X + startRadius * Math.Cos(startAngle), this.geometryCenter.Y + startRadius * Math.Sin(startAngle)), new Size(radius, radius), 0, isLargeArc, startAngle < endAngle ? SweepDirection.Counterclockwise : SweepDirection.Clockwise, true));
			}
			// Closing the figure adds the final radial line from the inner start point back to
			// StartPoint.
			pathFigure.IsClosed = true;
			pathGeometry.Figures.Add(pathFigure);
			return pathGeometry;
		}

		/// <summary>
		/// Signed linear interpolation of the outer radius by angle. When startAngle equals
		/// endAngle the division yields NaN or infinity.
		/// </summary>
		private double GetOuterRadiusByAngle(double startAngle, double endAngle, double valueAngle)
		{
			return this.StartOuterRadius + (this.EndOuterRadius - this.StartOuterRadius) * (valueAngle - startAngle) / (endAngle - startAngle);
		}

		/// <summary>
		/// Interpolates by absolute angular distance from startAngle. For example, inner radii 80
		/// to 60 over 0..π give 70 at π/2. A zero span returns the start inner radius.
		/// </summary>
		private double GetRadiusByAngle(double startAngle, double endAngle, double valueAngle)
		{
			double range = Math.Abs(endAngle - startAngle);
			if (range == 0)
			{
				return this.StartInnerRadius;
			}
			return this.StartInnerRadius + (this.EndInnerRadius - this.StartInnerRadius) * Math.Abs(valueAngle - startAngle) / range;
		}
		#endregion
		private BarParameters barParams;
		/// <summary>
		/// Pixel center shared by every point built in GetGeometry.
		/// </summary>
		private Point geometryCenter;
		/// <summary>
		/// Bar-wide angles in radians; they stay fixed while GetGeometry draws sub-ranges.
		/// </summary>
		private double barEndAngle;
		private double barStartAngle;
	}
}
