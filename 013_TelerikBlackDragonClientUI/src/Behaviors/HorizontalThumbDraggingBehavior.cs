/*
 * Resizes the element bound to DraggableElement vertically as its Thumb is dragged, turning each
 * drag step's vertical change into a new Height through the base class's Drag. Dragging upward
 * (negative change) makes the element taller. The upper limit is MaxHeight minus Offset, halved
 * when IsHalfResizable; for example, MaxHeight 600 and Offset 100 give 500, or 250 when halved.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using Telerik.BlackDragon.Client.UI.Behaviors;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    public class HorizontalThumbDraggingBehavior : ThumbDraggingBehaviorBase
    {
        protected override double ActualDimension => this.DraggableElement.ActualHeight;

        protected override double MinDimension => this.DraggableElement.MinHeight;

        protected override double MaxDimension
        {
            get
            {
                if (this.IsHalfResizable)
                {
                    return Math.Round((this.DraggableElement.MaxHeight - this.Offset) / 2);
                }

                return Math.Round(this.DraggableElement.MaxHeight - this.Offset);
            }
        }

        protected override void SetValue(double value) => this.DraggableElement.Height = value;

        protected override void OnDragDelta(object sender, DragDeltaEventArgs e) => this.Drag(e.VerticalChange);
    }
}
