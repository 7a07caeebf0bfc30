/*
 * Draws a vertical drop mark over an adorned element at a horizontal offset set by callers,
 * optionally moved to the element's far edge. The adorner sizes itself to the pen thickness by the
 * element's height, draws the line down its middle, and is placed through its desired transform.
 * Each change of position or alignment asks the adorner layer to update so that the transform is
 * evaluated again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Telerik.Windows.Controls.GridView
{
	/// <summary>
	/// Implements a common adorner used by Column Reordering and Column Group Reordering.
	/// </summary>
	internal class DropMarkAdorner : Adorner
	{
		private DropMarkAlignment alignment;
		private double horizontalPosition;
        private readonly Pen pen;
		
		public DropMarkAdorner(UIElement adornedElement, Pen pen)
			: base(adornedElement)
		{
			this.pen = pen;
			// Hit testing is off, so the mark does not take mouse input meant for elements beneath
			// it.
			this.IsHitTestVisible = false;
		}
		
		public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
		{
			double left = this.horizontalPosition;
			if (this.pen != null)
			{
				// Moving left by half the pen width centres the line on the position. With
				// position 100, a pen 2 wide and an element 80 wide, Near gives 99 and Far gives
				// 179. Without a pen there is neither a shift nor an alignment offset.
				left -= this.pen.Thickness / 2;
				if (this.alignment == DropMarkAlignment.Far)
				{
					left += this.AdornedElement.RenderSize.Width;
				}
			}
			GeneralTransformGroup transformGroup = new GeneralTransformGroup();
			transformGroup.Children.Add(base.GetDesiredTransform(transform));
			transformGroup.Children.Add(new TranslateTransform(left, 0));
			return transformGroup;
		}

		protected override Size MeasureOverride(Size constraint)
		{
			this.AdornedElement.Measure(constraint);
			// With no pen the adorner asks for an empty size and draws nothing.
			Size result = Size.Empty;
			if (this.pen == null)
			{
				return result;
			}

			return new Size(this.pen.Thickness, this.AdornedElement.RenderSize.Height);
		}

		protected override void OnRender(DrawingContext drawingContext)
		{
			if (this.pen != null)
			{
				Size renderSize = this.RenderSize;
				// The line runs top to bottom at half the adorner's width, which the measure step
				// set to the pen thickness.
				Point startPoint = new Point(renderSize.Width / 2, 0);
				Point endPoint = new Point(startPoint.X, renderSize.Height);
				drawingContext.DrawLine(pen, startPoint, endPoint);
			}

			base.OnRender(drawingContext);
		}

		public void SetHorizontalPosition(double x)
		{
			this.horizontalPosition = x;
			this.UpdatePosition();
		}

		public void UpdateAlignment(DropMarkAlignment newAlignment)
		{
			// An unchanged alignment triggers no layer update.
			if (this.alignment != newAlignment)
			{
				this.alignment = newAlignment;
				this.UpdatePosition();
			}
		}

		private void UpdatePosition()
		{
			// Outside an adorner layer no update is requested.
			AdornerLayer parent = this.Parent as AdornerLayer;
			if (parent != null)
			{
				parent.Update(this.AdornedElement);
			}
		}
	}
}
