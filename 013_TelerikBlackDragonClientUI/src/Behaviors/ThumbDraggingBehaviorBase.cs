/*
 * Abstract base for Thumb-driven resizing: it subscribes to DragDelta, and each subclass picks the
 * axis, reads its size limits and writes the new size. Subclasses forward the relevant drag change
 * to Drag, which subtracts it from the current size and clamps the result between MinDimension and
 * MaxDimension before passing it to SetValue.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace Telerik.BlackDragon.Client.UI.Behaviors
{
    /// <summary>
    /// Allows simple dragging with a <see cref="Thumb"/> object. Attaches to the
    /// <see cref="Thumb.DragDelta"/> event.
    /// </summary>
    public abstract class ThumbDraggingBehaviorBase : Behavior<Thumb>
    {
        public static readonly DependencyProperty DraggableElementProperty = 
            DependencyProperty.Register(nameof(DraggableElement), typeof(FrameworkElement), typeof(ThumbDraggingBehaviorBase));

        public FrameworkElement DraggableElement
        {
            get => (FrameworkElement)GetValue(DraggableElementProperty);
            set => SetValue(DraggableElementProperty, value);
        }

        /// <summary>
        /// Subclasses subtract this from the element's maximum size when computing MaxDimension.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty = 
            DependencyProperty.Register(nameof(Offset), typeof(double), typeof(ThumbDraggingBehaviorBase));

        public double Offset
        {
            get => (double)GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }

        /// <summary>
        /// Subclasses use this to halve the available maximum.
        /// </summary>
        public static readonly DependencyProperty IsHalfResizableProperty = 
            DependencyProperty.Register(nameof(IsHalfResizable), typeof(bool), typeof(ThumbDraggingBehaviorBase));

        public bool IsHalfResizable
        {
            get => (bool)GetValue(IsHalfResizableProperty);
            set => SetValue(IsHalfResizableProperty, value);
        }

        /// <summary>
        /// These limits are read again on every drag step, so changes to the element's limits or to
        /// Offset take effect right away.
        /// </summary>
        protected abstract double ActualDimension { get; }
        protected abstract double MinDimension { get; }
        protected abstract double MaxDimension { get; }

        protected abstract void OnDragDelta(object sender, DragDeltaEventArgs e);
        /// <summary>
        /// This overload takes one double and is distinct from DependencyObject.SetValue;
        /// subclasses use it to write the element's size.
        /// </summary>
        protected abstract void SetValue(double value);

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.DragDelta += OnDragDelta;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.DragDelta -= OnDragDelta;
        }

        /// <summary>
        /// The change is subtracted, so a negative delta grows the element. For example, size 200
        /// with change -30 gives 230. A result at or below the minimum snaps to the minimum, and
        /// one above the maximum snaps to the maximum. The minimum is checked first.
        /// </summary>
        protected void Drag(double change)
        {
            var actualDimension = ActualDimension;
            var newSize = actualDimension - change;
            if (newSize <= this.MinDimension)
            {
                this.SetValue(this.MinDimension);
            }
            else if (newSize > this.MaxDimension)
            {
                this.SetValue(this.MaxDimension);
            }
            else
            {
                this.SetValue(newSize);
            }
        }
    }
}
