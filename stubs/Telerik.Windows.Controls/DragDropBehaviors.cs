// Stand-in for the control core's drag-and-drop behaviors (Telerik.Windows.DragDrop.Behaviors): an attached
// behavior that lets users drag the items of one list control and drop them into another (or reorder them).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.DragDrop.Behaviors
{
    /// <summary>The data object of a drag.</summary>
    public interface IDragPayload : IDataObject
    {
    }

    /// <summary>The state of a drag: the dragged items and where they would drop.</summary>
    public class DragDropState
    {
        public IEnumerable DraggedItems { get; set; }

        public IList SourceItemsSource { get; set; }

        public IList DestinationItemsSource { get; set; }

        /// <summary>Gets or sets the position at which the items go (-1: at the end).</summary>
        public int InsertIndex { get; set; }

        /// <summary>Gets or sets a value indicating whether source and destination are the same control.</summary>
        public bool IsSameControl { get; set; }
    }

    /// <summary>What a drop does with the dragged items.</summary>
    public class DragDropBehavior<TState> where TState : DragDropState
    {
        /// <summary>Gets or sets a value indicating whether items can change position within their control.</summary>
        public bool AllowReorder { get; set; }

        /// <summary>True when the destination can take the items.</summary>
        public virtual bool CanDrop(TState state)
        {
            // AllowReorder is never read in this stub, so a drop back into the same control is
            // accepted and reorders the items even when it is false; in the library, false keeps
            // items from changing position within their control.
            return state.DestinationItemsSource != null && !state.DestinationItemsSource.IsFixedSize && !state.DestinationItemsSource.IsReadOnly
                && state.DraggedItems != null && state.DraggedItems.Cast<object>().Any();
        }

        /// <summary>Inserts the dragged items (moving them when within one control).</summary>
        public virtual void Drop(TState state)
        {
            IEnumerable items = state.IsSameControl && !this.IsMovingItems(state) ? this.CopyDraggedItems(state) : state.DraggedItems;
            int insertIndex = state.InsertIndex;
            if (state.IsSameControl && this.IsMovingItems(state))
            {
                insertIndex -= state.DraggedItems.Cast<object>().Count(item => state.DestinationItemsSource.IndexOf(item) < insertIndex);
                RemoveItems(state.DestinationItemsSource, state.DraggedItems);
            }

            InsertItems(state.DestinationItemsSource, insertIndex, items);
        }

        /// <summary>Called on the source when the drag ended: moved items leave the source.</summary>
        public virtual void DragDropCompleted(TState state, DragDropEffects effects)
        {
            if (!state.IsSameControl && effects == DragDropEffects.Move && state.SourceItemsSource != null)
            {
                RemoveItems(state.SourceItemsSource, state.DraggedItems);
            }
        }

        /// <summary>The items to insert when copying.</summary>
        protected virtual IEnumerable<object> CopyDraggedItems(TState state)
        {
            return state.DraggedItems.Cast<object>();
        }

        /// <summary>True when the drop moves the items rather than copying them.</summary>
        protected virtual bool IsMovingItems(TState state)
        {
            return true;
        }

        protected static void RemoveItems(IList source, IEnumerable items)
        {
            foreach (var item in items.Cast<object>().ToList())
            {
                source.Remove(item);
            }
        }

        protected static void InsertItems(IList destination, int index, IEnumerable items)
        {
            foreach (var item in items.Cast<object>().ToList())
            {
                if (index < 0 || index > destination.Count)
                {
                    destination.Add(item);
                }
                else
                {
                    destination.Insert(index++, item);
                }
            }
        }
    }

    /// <summary>Runs a behavior on a control: starts drags of its items and takes drops.</summary>
    public abstract class DragDropHelper<TBehavior, TState> where TBehavior : DragDropBehavior<TState> where TState : DragDropState, new()
    {
        private const string StateFormat = "DragDropState";

        public TBehavior DragDropBehavior { get; private set; }

        public FrameworkElement Control { get; private set; }

        /// <summary>Starts handling drags on the control.</summary>
        public void Attach(FrameworkElement control, TBehavior behavior)
        {
            this.Control = control;
            this.DragDropBehavior = behavior;
            control.AllowDrop = true;
            DragDropManager.SetAllowDrag(control, true);
            DragDropManager.AddDragInitializeHandler(control, this.OnDragInitialize);
            DragDropManager.AddDragOverHandler(control, this.OnDragOver);
            DragDropManager.AddDropHandler(control, this.OnDrop);
            DragDropManager.AddDragDropCompletedHandler(control, this.OnDragDropCompleted);
        }

        public void Detach()
        {
            if (this.Control == null)
            {
                return;
            }

            DragDropManager.SetAllowDrag(this.Control, false);
            DragDropManager.RemoveDragInitializeHandler(this.Control, this.OnDragInitialize);
            DragDropManager.RemoveDragOverHandler(this.Control, this.OnDragOver);
            DragDropManager.RemoveDropHandler(this.Control, this.OnDrop);
            DragDropManager.RemoveDragDropCompletedHandler(this.Control, this.OnDragDropCompleted);
            this.Control = null;
        }

        protected abstract IList GetItemsSource(FrameworkElement element);

        protected abstract DependencyObject GetContainerFromItem(FrameworkElement control, object item);

        protected abstract IEnumerable<object> GetDraggedItems(FrameworkElement draggedItem);

        protected abstract FrameworkElement FindDragSource(FrameworkElement element);

        protected abstract FrameworkElement FindDraggedItem(FrameworkElement element);

        protected abstract FrameworkElement FindDropItemsControl(FrameworkElement element, object data);

        protected abstract FrameworkElement FindDropTarget(FrameworkElement element);

        private void OnDragInitialize(object sender, DragInitializeEventArgs e)
        {
            // Every drag that starts on an item of the control goes ahead here, because this
            // stub's behavior has no check before a drag begins, whereas the library's behavior
            // can refuse a drag through its CanStartDrag method.
            var element = e.OriginalSource as FrameworkElement;
            var draggedItem = element != null ? this.FindDraggedItem(element) : null;
            var source = element != null ? this.FindDragSource(element) : null;
            if (draggedItem == null || source == null)
            {
                return;
            }

            var state = new TState
            {
                DraggedItems = this.GetDraggedItems(draggedItem).ToList(),
                SourceItemsSource = this.GetItemsSource(source),
            };
            var payload = DragDropPayloadManager.GeneratePayload(null);
            payload.SetData(StateFormat, state);
            e.Data = payload;
            e.AllowedEffects = DragDropEffects.Move | DragDropEffects.Copy;
            e.Handled = true;
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            var state = this.Update(e);
            e.Effects = state != null && this.DragDropBehavior.CanDrop(state) ? (state.IsSameControl ? DragDropEffects.Move : e.AllowedEffects & (DragDropEffects.Move | DragDropEffects.Copy)) : DragDropEffects.None;
            e.Handled = true;
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            var state = this.Update(e);
            if (state != null && this.DragDropBehavior.CanDrop(state))
            {
                this.DragDropBehavior.Drop(state);
                e.Effects = state.IsSameControl ? DragDropEffects.Move : e.Effects;
            }

            e.Handled = true;
        }

        private void OnDragDropCompleted(object sender, DragDropCompletedEventArgs e)
        {
            var state = DragDropPayloadManager.GetDataFromObject(e.Data, StateFormat) as TState;
            if (state != null)
            {
                this.DragDropBehavior.DragDropCompleted(state, e.Effects);
            }
        }

        private TState Update(DragEventArgs e)
        {
            var state = DragDropPayloadManager.GetDataFromObject(e.Data, StateFormat) as TState;
            var element = e.OriginalSource as FrameworkElement;
            if (state == null || element == null)
            {
                return null;
            }

            var itemsControl = this.FindDropItemsControl(element, e.Data);
            var target = this.FindDropTarget(element);
            state.DestinationItemsSource = itemsControl != null ? this.GetItemsSource(itemsControl) : null;
            state.IsSameControl = state.DestinationItemsSource != null && state.DestinationItemsSource == state.SourceItemsSource;
            state.InsertIndex = -1;
            if (state.DestinationItemsSource != null && target != null && target != itemsControl)
            {
                int index = state.DestinationItemsSource.IndexOf(target.DataContext);
                if (index >= 0)
                {
                    var position = e.GetPosition(target);
                    state.InsertIndex = position.Y > target.ActualHeight / 2 ? index + 1 : index;
                }
            }

            return state;
        }
    }

    /// <summary>The attached behavior property of a control kind.</summary>
    public class DragDrop<THelper, TBehavior, TState>
        where THelper : DragDropHelper<TBehavior, TState>, new()
        where TBehavior : DragDropBehavior<TState>
        where TState : DragDropState, new()
    {
        public static readonly DependencyProperty BehaviorProperty = DependencyProperty.RegisterAttached(
            "Behavior", typeof(TBehavior), typeof(DragDrop<THelper, TBehavior, TState>), new PropertyMetadata(null, OnBehaviorChanged));

        private static readonly DependencyProperty HelperProperty = DependencyProperty.RegisterAttached(
            "Helper", typeof(THelper), typeof(DragDrop<THelper, TBehavior, TState>), new PropertyMetadata(null));

        public static TBehavior GetBehavior(DependencyObject element)
        {
            return (TBehavior)element.GetValue(BehaviorProperty);
        }

        public static void SetBehavior(DependencyObject element, TBehavior value)
        {
            element.SetValue(BehaviorProperty, value);
        }

        private static void OnBehaviorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as FrameworkElement;
            if (control == null)
            {
                return;
            }

            var old = (THelper)control.GetValue(HelperProperty);
            if (old != null)
            {
                old.Detach();
                control.ClearValue(HelperProperty);
            }

            var behavior = e.NewValue as TBehavior;
            if (behavior != null)
            {
                var helper = new THelper();
                helper.Attach(control, behavior);
                control.SetValue(HelperProperty, helper);
            }
        }
    }
}
