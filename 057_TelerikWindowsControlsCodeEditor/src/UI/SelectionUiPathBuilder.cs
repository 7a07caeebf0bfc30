/*
 * Merges rectangles, supplied top to bottom, into closed PathFigures for a selection outline. Each
 * rectangle adds its left edge to the figure and stores its right edge aside. Committing appends
 * the stored right edges in reverse, so the outline runs down the left side and back up the right
 * side. CreateRectangleFigure must run before the first rectangle. A rectangle on the same level
 * as the previous one that doesn't overlap it starts a new figure.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
	public class SelectionUiPathBuilder
	{
		/// <summary>
		/// A sentinel meaning the current figure has no start point yet. The first rectangle
		/// replaces it with its top-left corner.
		/// </summary>
		private static readonly Point START_POINT = new Point(-1, -1);
		private PathFigure figure;
		private PathGeometry path;

		/// <summary>
		/// Holds the right edges of the current figure's rectangles, top to bottom.
		/// </summary>
		private List<PolyLineSegment> closingSegments;

		public SelectionUiPathBuilder(PathGeometry path)
		{
			this.path = path;
		}

		public void CloseAndCommitCurrentFigure()
		{
			if (this.figure != null && this.closingSegments != null)
			{
				for (int i = this.closingSegments.Count - 1; i >= 0; i--)
				{
					this.figure.Segments.Add(this.closingSegments[i]);
				}

				// An empty figure is dropped, and a new figure is started either way.
				if (this.figure.Segments.Count > 0)
				{
					this.path.Figures.Add(this.figure);
				}
			}

			this.CreateRectangleFigure();
		}

		public void CreateRectangleFigure()
		{
			if (this.closingSegments == null)
			{
				this.closingSegments = new List<PolyLineSegment>();
			}
			else
			{
				// Clearing the list is enough, because segments already committed belong to their
				// figure and not to this list.
				this.closingSegments.Clear();
			}

			this.figure = new PathFigure();
			this.figure.StartPoint = START_POINT;
			this.figure.IsClosed = true;
			this.figure.IsFilled = true;
		}

		public void CreateLineSegmentInSelectionFigure(Rect selectionRect)
		{
			Point topLeft = this.RoundPoint(selectionRect.Left, selectionRect.Top);
			Point bottomLeft = this.RoundPoint(selectionRect.Left, selectionRect.Bottom);
			Point bottomRight = this.RoundPoint(selectionRect.Right, selectionRect.Bottom);
			Point topRight = this.RoundPoint(selectionRect.Right, selectionRect.Top);

			if (this.figure.Segments.Count > 0)
			{
				PolyLineSegment lastSelectionLineSegment = (PolyLineSegment)this.figure.Segments[this.figure.Segments.Count - 1];
				PolyLineSegment lastClosingLineSegment = this.closingSegments[this.closingSegments.Count - 1];

				// Points[1] of the last left edge is the previous rectangle's bottom-left corner,
				// and Points[1] of the last right edge is its top-right corner.
				Point lastSelectionStartPoint = lastSelectionLineSegment.Points[1];
				Point lastClosingEndPoint = lastClosingLineSegment.Points[1];

				//If it's on the same level, close the figure only when the rect is not between the coordinates of the last drawn lines.
				if (Math.Abs(lastSelectionStartPoint.Y - topLeft.Y) <= 1)
				{
					// Tests for overlap on X. It is true when the previous left or right X lies
					// within the new rectangle, or when the previous rectangle spans all of it.
					// For example, previous 0 to 200 and new 250 to 300 fail all three tests and
					// start a new figure.
					bool isContinuation =
						(lastSelectionStartPoint.X >= topLeft.X && lastSelectionStartPoint.X <= topRight.X) ||
						(lastClosingEndPoint.X >= topLeft.X && lastClosingEndPoint.X <= topRight.X) ||
						((lastSelectionStartPoint.X <= topLeft.X && lastSelectionStartPoint.X < topRight.X) && lastClosingEndPoint.X >= topLeft.X && lastClosingEndPoint.X >= topRight.X);

					if (!isContinuation)
					{
						this.CloseAndCommitCurrentFigure();
					}
				}
			}

			if (this.figure.StartPoint == START_POINT)
			{
				this.figure.StartPoint = topLeft;
			}

			PolyLineSegment segment = new PolyLineSegment();
			segment.Points.Add(topLeft);
			segment.Points.Add(bottomLeft);
			this.figure.Segments.Add(segment);

			segment = new PolyLineSegment();
			segment.Points.Add(bottomRight);
			segment.Points.Add(topRight);
			this.closingSegments.Add(segment);
		}

		private Point RoundPoint(double xCoord, double yCoord)
		{
			// Moves each coordinate to the middle of its whole unit: 12.7 becomes 12.5, and 13.0
			// becomes 13.5.
			return new Point(Math.Floor(xCoord) + 0.5d, Math.Floor(yCoord) + 0.5d);
		}
	}
}
