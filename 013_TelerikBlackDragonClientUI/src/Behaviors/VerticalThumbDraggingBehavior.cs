/*
 * Resizes an element's width by the horizontal change of a thumb drag. It supplies the current,
 * minimum and maximum width to the base class's dragging logic.
 */
using System;
using System.Windows.Controls.Primitives;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
	public class VerticalThumbDraggingBehavior : ThumbDraggingBehaviorBase
	{
		protected override double ActualDimension
		{
			get { return DraggableElement.ActualWidth; }
		}
		protected override double MinDimension
		{
			get { return DraggableElement.MinWidth; }
		}
		protected override double MaxDimension
		{
			get
			{
				// Example: MaxWidth 800 and Offset 100 give 700, or 350 when half-resizable.
				if (IsHalfResizable)
				{
					return Math.Round((DraggableElement.MaxWidth - Offset)/2);
				}

				return Math.Round((DraggableElement.MaxWidth - Offset));
			}
		}

		protected override void SetValue(double value)
		{
			DraggableElement.Width = value;
		}

		protected override void OnDragDelta(object sender, DragDeltaEventArgs e)
		{
			Drag(e.HorizontalChange);
		}
	}
}
