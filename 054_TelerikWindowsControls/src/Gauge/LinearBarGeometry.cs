/*
 * Builds the closed four-corner outline of a bar drawn along a linear scale, whose thickness
 * changes linearly from a start width to an end width over the bar's value range. The constructor
 * copies the scale's cell size, gives a NaN end width the start width's value, and caches the
 * corners for the bar's full Min..Max range. GetGeometry reuses the cached corners when asked for
 * exactly that range and computes fresh corners for any other sub-range. Corners come from the
 * scale's position methods. The along-value and across-value axes swap between orientations, and
 * the corner names swap when the scale is reversed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Gauge
{
	/// <summary>
	/// Both widths are fractions of the cell's cross-axis size. For example, StartWidth 0.5 in a
	/// 40-pixel cell is 20 pixels thick.
	/// </summary>
	internal class LinearBarGeometry
	{
		public LinearBarGeometry(LinearScale linearScale, BarParameters barParams)
		{
			this.Scale = linearScale;
			this.barParams = barParams;
			this.CellSize = linearScale.CellSize;
			if (double.IsNaN(this.barParams.EndWidth))
			{
				// A NaN end width is treated as a uniform bar; copying the start width makes every
				// width interpolation below return a constant.
				this.barParams.EndWidth = this.barParams.StartWidth;
			}
			// Must run last, because it reads both CellSize and the possibly replaced EndWidth.
			this.CalculateGeometryParams();
		}
		internal Point BottomLeft { get; set; }
		internal Point BottomRight { get; set; }
		internal Point TopLeft { get; set; }
		internal Point TopRight { get; set; }

		protected Size CellSize { get; set; }
		protected LinearScale Scale { get; set; }

		public System.Windows.Media.Geometry GetGeometry(double minValue, double maxValue)
		{
			PathGeometry pathGeometry = new PathGeometry();
			PathFigure pathFigure = new PathFigure();
			// Exact equality with the bar's own bounds selects the corners cached by the
			// constructor, so no recalculation is needed.
			if (minValue == this.barParams.Min && maxValue == this.barParams.Max)
			{
				pathFigure.StartPoint = this.TopLeft;
				AddLineSegment(pathFigure, this.TopRight);
				AddLineSegment(pathFigure, this.BottomRight);
				AddLineSegment(pathFigure, this.BottomLeft);
				AddLineSegment(pathFigure, this.TopLeft);
			}
			else
			{
				// Any other range gets corners whose widths are interpolated at minValue and
				// maxValue.
				LinearBarGeometry.GeometryPoints geometryParameters = this.CalculateGeometryParams(minValue, maxValue);
				pathFigure.StartPoint = geometryParameters.TopLeft;
				AddLineSegment(pathFigure, geometryParameters.TopRight);
				AddLineSegment(pathFigure, geometryParameters.BottomRight);
				AddLineSegment(pathFigure, geometryParameters.BottomLeft);
				AddLineSegment(pathFigure, geometryParameters.TopLeft);
			}
			// The last segment already returns to TopLeft; closing the figure also joins the
			// stroke at that corner.
			pathFigure.IsClosed = true;
			pathGeometry.Figures.Add(pathFigure);
			return pathGeometry;
		}

		/// <summary>
		/// Returns half the bar's thickness at value, interpolated over the scale distribution's
		/// relative positions rather than raw values. For example, StartWidth 0.2, EndWidth 0.6 and
		/// value halfway between minValue and maxValue give 0.4; with a 50-pixel cell that is 50 *
		/// 0.4 / 2 = 10. If minValue and maxValue map to the same relative position, the division
		/// yields NaN or infinity.
		/// </summary>
		public double GetScaleAxisOffset(double minValue, double maxValue, double value)
		{
			double minRelative = this.Scale.Distribution.GetRelativeValue(this.Scale.Min, this.Scale.Max, minValue);
			double maxRelative = this.Scale.Distribution.GetRelativeValue(this.Scale.Min, this.Scale.Max, maxValue);
			double valueRelative = this.Scale.Distribution.GetRelativeValue(this.Scale.Min, this.Scale.Max, value);
			double widthFactor = this.barParams.StartWidth + (this.barParams.EndWidth - this.barParams.StartWidth) * (valueRelative - minRelative) / (maxRelative - minRelative);
			double cellLength;
			// Thickness runs across the scale axis: cell width for a vertical scale, cell height
			// for a horizontal one.
			if (this.Scale.Orientation != Orientation.Horizontal)
			{
				Size cellSize = this.CellSize;
				cellLength = cellSize.Width;
			}
			else
			{
				cellLength = this.CellSize.Height;
			}
			double barLength = cellLength;
			return barLength * widthFactor / 2.0;
		}

		protected virtual void CalculateGeometryParams()
		{
			LinearBarGeometry.GeometryPoints geometryParameters = this.CalculateGeometryParams(this.barParams.Min, this.barParams.Max);
			this.BottomLeft = geometryParameters.BottomLeft;
			this.BottomRight = geometryParameters.BottomRight;
			this.TopLeft = geometryParameters.TopLeft;
			this.TopRight = geometryParameters.TopRight;
		}

		private static void AddLineSegment(PathFigure bar, Point point)
		{
			LineSegment lineSegment = new LineSegment();
			lineSegment.Point = point;
			bar.Segments.Add(lineSegment);
		}

		/// <summary>
		/// Widths are interpolated on raw values here. Example: cell length 40, StartWidth 0.5,
		/// EndWidth 1.0 and bar range 0..100 give startWidth 20, endWidth 40 and delta 20. For min
		/// 50 that yields minWidth 20 + 50 * 20 / 100 = 30.
		/// </summary>
		private LinearBarGeometry.GeometryPoints CalculateGeometryParams(double min, double max)
		{
			LinearBarGeometry.GeometryPoints geometryPoints = new LinearBarGeometry.GeometryPoints();
			Size cellSize = this.CellSize;
			double cellLength = (this.Scale.Orientation == Orientation.Horizontal) ? cellSize.Height : cellSize.Width;
			double startWidth = cellLength * this.barParams.StartWidth;
			double endWidth = cellLength * this.barParams.EndWidth;
			double widthDelta = endWidth - startWidth;
			double range = this.barParams.Max - this.barParams.Min;
			double minWidth = startWidth + (min - this.barParams.Min) * widthDelta / range;
			double maxWidth = startWidth + (max - this.barParams.Min) * widthDelta / range;
			// The scale returns the cross-axis start of an object with this location, offset,
			// value and width; adding the width gives its far edge.
			double minStart = this.Scale.GetObjectScalePosition(this.barParams.Location, this.barParams.Offset, min, minWidth);
			double minEnd = minStart + minWidth;
			double maxStart = this.Scale.GetObjectScalePosition(this.barParams.Location, this.barParams.Offset, max, maxWidth);
			double maxEnd = maxStart + maxWidth;
			// Positions along the scale axis for the two ends of the bar.
			double minPosition = this.Scale.GetObjectValuePosition(min);
			double maxPosition = this.Scale.GetObjectValuePosition(max);
			// A vertical bar uses x for thickness and y for value. Unreversed, min sits at the
			// bottom corners; reversed, it sits at the top.
			if (this.Scale.Orientation == Orientation.Vertical)
			{
				if (this.Scale.IsReversed)
				{
					geometryPoints.TopLeft = new Point(minStart, minPosition);
					geometryPoints.TopRight = new Point(minEnd, minPosition);
					geometryPoints.BottomLeft = new Point(maxStart, maxPosition);
					geometryPoints.BottomRight = new Point(maxEnd, maxPosition);
				}
				else
				{
					geometryPoints.BottomLeft = new Point(minStart, minPosition);
					geometryPoints.BottomRight = new Point(minEnd, minPosition);
					geometryPoints.TopLeft = new Point(maxStart, maxPosition);
					geometryPoints.TopRight = new Point(maxEnd, maxPosition);
				}
			}
			else if (this.Scale.IsReversed)
			{
				// A horizontal bar uses x for value and y for thickness. Here the left corners
				// take min and the right corners take max, in both branches.
				geometryPoints.TopLeft = new Point(minPosition, minStart);
				geometryPoints.TopRight = new Point(maxPosition, maxStart);
				geometryPoints.BottomLeft = new Point(minPosition, minEnd);
				geometryPoints.BottomRight = new Point(maxPosition, maxEnd);
			}
			else
			{
				geometryPoints.BottomLeft = new Point(minPosition, minStart);
				geometryPoints.BottomRight = new Point(maxPosition, maxStart);
				geometryPoints.TopLeft = new Point(minPosition, minEnd);
				geometryPoints.TopRight = new Point(maxPosition, maxEnd);
			}
			return geometryPoints;
		}

		private BarParameters barParams;

		/// <summary>
		/// A plain holder for one set of corners, so the sub-range path can be built without
		/// overwriting the cached full-range corners.
		/// </summary>
		private class GeometryPoints
		{
			internal Point BottomLeft { get; set; }
			internal Point BottomRight { get; set; }
			internal Point TopLeft { get; set; }
			internal Point TopRight { get; set; }
		}
	}
}
