// Stand-in for the control core's drag and drop (Telerik.Windows.DragDrop): drags start from elements that
// allow them, run through WPF's DragDrop, and reach handlers as routed events with the payload's data.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using WpfDragDrop = System.Windows.DragDrop;

namespace Telerik.Windows.DragDrop
{
    /// <summary>How touch starts a drag.</summary>
    public enum TouchDragTrigger
    {
        None,
        TapDown,
        HoldAndTranslation,
    }

    /// <summary>A drag over or a drop on an element.</summary>
    public class DragEventArgs : RadRoutedEventArgs
    {
        private readonly System.Windows.DragEventArgs inner;

        public DragEventArgs(System.Windows.DragEventArgs inner, RoutedEvent routedEvent) : base(routedEvent, inner.Source)
        {
            this.inner = inner;
        }

        /// <summary>Gets the data of the drag: the object the drag started with, when the drag is this manager's.</summary>
        public object Data
        {
            get { return DragDropManager.CurrentData ?? this.inner.Data; }
        }

        public DragDropEffects AllowedEffects
        {
            get { return this.inner.AllowedEffects; }
        }

        public DragDropEffects Effects
        {
            get { return this.inner.Effects; }
            set { this.inner.Effects = value; }
        }

        public DragDropKeyStates KeyStates
        {
            get { return this.inner.KeyStates; }
        }

        public new object OriginalSource
        {
            get { return this.inner.OriginalSource; }
        }

        public new bool Handled
        {
            get { return this.inner.Handled; }
            set { this.inner.Handled = value; }
        }

        public Point GetPosition(IInputElement relativeTo)
        {
            return this.inner.GetPosition(relativeTo);
        }
    }

    public delegate void DragEventHandler(object sender, DragEventArgs e);

    /// <summary>A drag is about to start: the handler gives the data, or cancels.</summary>
    public class DragInitializeEventArgs : RadRoutedEventArgs
    {
        public DragInitializeEventArgs(RoutedEvent routedEvent, object source, Point relativeStartPoint) : base(routedEvent, source)
        {
            this.RelativeStartPoint = relativeStartPoint;
            this.AllowedEffects = DragDropEffects.All;
        }

        public object Data { get; set; }

        public DragDropEffects AllowedEffects { get; set; }

        /// <summary>
        /// DragVisual and DragVisualOffset are stored here but never read by this stub, so nothing
        /// follows the pointer during a drag; Telerik's DragDropManager shows the given DragVisual
        /// at the cursor, offset by DragVisualOffset.
        /// </summary>
        public object DragVisual { get; set; }

        public Point DragVisualOffset { get; set; }

        /// <summary>Gets the start point, relative to the element that started the drag.</summary>
        public Point RelativeStartPoint { get; private set; }

        public bool Cancel { get; set; }
    }

    public delegate void DragInitializeEventHandler(object sender, DragInitializeEventArgs e);

    /// <summary>Feedback during a drag: the effect and the cursor.</summary>
    public class GiveFeedbackEventArgs : RadRoutedEventArgs
    {
        private readonly System.Windows.GiveFeedbackEventArgs inner;

        public GiveFeedbackEventArgs(System.Windows.GiveFeedbackEventArgs inner, RoutedEvent routedEvent) : base(routedEvent, inner.Source)
        {
            this.inner = inner;
        }

        public DragDropEffects Effects
        {
            get { return this.inner.Effects; }
        }

        public new bool Handled
        {
            get { return this.inner.Handled; }
            set { this.inner.Handled = value; }
        }

        public void SetCursor(Cursor cursor)
        {
            Mouse.SetCursor(cursor);
            this.inner.UseDefaultCursors = false;
            this.inner.Handled = true;
        }
    }

    public delegate void GiveFeedbackEventHandler(object sender, GiveFeedbackEventArgs e);

    /// <summary>Whether a drag goes on.</summary>
    public class QueryContinueDragEventArgs : RadRoutedEventArgs
    {
        private readonly System.Windows.QueryContinueDragEventArgs inner;

        public QueryContinueDragEventArgs(System.Windows.QueryContinueDragEventArgs inner, RoutedEvent routedEvent) : base(routedEvent, inner.Source)
        {
            this.inner = inner;
        }

        public DragAction Action
        {
            get { return this.inner.Action; }
            set { this.inner.Action = value; }
        }

        public bool EscapePressed
        {
            get { return this.inner.EscapePressed; }
        }

        public new bool Handled
        {
            get { return this.inner.Handled; }
            set { this.inner.Handled = value; }
        }
    }

    public delegate void QueryContinueDragEventHandler(object sender, QueryContinueDragEventArgs e);

    /// <summary>A drag ended, with the effect the drop target chose.</summary>
    public class DragDropCompletedEventArgs : RadRoutedEventArgs
    {
        public DragDropCompletedEventArgs(RoutedEvent routedEvent, object source, object data, DragDropEffects effects) : base(routedEvent, source)
        {
            this.Data = data;
            this.Effects = effects;
        }

        public object Data { get; private set; }

        public DragDropEffects Effects { get; private set; }
    }

    public delegate void DragDropCompletedEventHandler(object sender, DragDropCompletedEventArgs e);

    /// <summary>Starts drags from elements that allow them and hands the drag events to the handlers.</summary>
    public static class DragDropManager
    {
        public static readonly RoutedEvent DragInitializeEvent = EventManager.RegisterRoutedEvent("DragInitialize", RoutingStrategy.Bubble, typeof(DragInitializeEventHandler), typeof(DragDropManager));

        public static readonly RoutedEvent DragDropCompletedEvent = EventManager.RegisterRoutedEvent("DragDropCompleted", RoutingStrategy.Bubble, typeof(DragDropCompletedEventHandler), typeof(DragDropManager));

        public static readonly DependencyProperty AllowDragProperty = DependencyProperty.RegisterAttached(
            "AllowDrag", typeof(bool), typeof(DragDropManager), new PropertyMetadata(false, OnAllowDragChanged));

        /// <summary>
        /// In this stub AllowCapturedDrag only hooks the same mouse handlers as AllowDrag and does
        /// no check of mouse capture; in Telerik it lets an element start a drag while it has
        /// captured the mouse, as a button does.
        /// </summary>
        public static readonly DependencyProperty AllowCapturedDragProperty = DependencyProperty.RegisterAttached(
            "AllowCapturedDrag", typeof(bool), typeof(DragDropManager), new PropertyMetadata(false, OnAllowDragChanged));

        /// <summary>
        /// This stub stores TouchDragTrigger but never reads it, so touch input never starts a
        /// drag; in Telerik this value sets how a touch gesture begins a drag.
        /// </summary>
        public static readonly DependencyProperty TouchDragTriggerProperty = DependencyProperty.RegisterAttached(
            "TouchDragTrigger", typeof(TouchDragTrigger), typeof(DragDropManager), new PropertyMetadata(TouchDragTrigger.None));

        private static readonly DependencyProperty StartPointProperty = DependencyProperty.RegisterAttached(
            "StartPoint", typeof(Point?), typeof(DragDropManager), new PropertyMetadata(null));

        private static readonly Dictionary<Tuple<object, Delegate>, Delegate> Wrappers = new Dictionary<Tuple<object, Delegate>, Delegate>();

        /// <summary>Gets a value indicating whether a drag is running.</summary>
        public static bool IsDragInProgress { get; private set; }

        /// <summary>Gets the data of the running drag, as its initializer gave it.</summary>
        internal static object CurrentData { get; private set; }

        public static bool GetAllowDrag(DependencyObject element)
        {
            return (bool)element.GetValue(AllowDragProperty);
        }

        public static void SetAllowDrag(DependencyObject element, bool value)
        {
            element.SetValue(AllowDragProperty, value);
        }

        public static bool GetAllowCapturedDrag(DependencyObject element)
        {
            return (bool)element.GetValue(AllowCapturedDragProperty);
        }

        public static void SetAllowCapturedDrag(DependencyObject element, bool value)
        {
            element.SetValue(AllowCapturedDragProperty, value);
        }

        public static TouchDragTrigger GetTouchDragTrigger(DependencyObject element)
        {
            return (TouchDragTrigger)element.GetValue(TouchDragTriggerProperty);
        }

        public static void SetTouchDragTrigger(DependencyObject element, TouchDragTrigger value)
        {
            element.SetValue(TouchDragTriggerProperty, value);
        }

        public static void AddDragInitializeHandler(DependencyObject element, DragInitializeEventHandler handler, bool handledEventsToo = false)
        {
            ((UIElement)element).AddHandler(DragInitializeEvent, handler, handledEventsToo);
        }

        public static void RemoveDragInitializeHandler(DependencyObject element, DragInitializeEventHandler handler)
        {
            ((UIElement)element).RemoveHandler(DragInitializeEvent, handler);
        }

        public static void AddDragDropCompletedHandler(DependencyObject element, DragDropCompletedEventHandler handler, bool handledEventsToo = false)
        {
            ((UIElement)element).AddHandler(DragDropCompletedEvent, handler, handledEventsToo);
        }

        public static void RemoveDragDropCompletedHandler(DependencyObject element, DragDropCompletedEventHandler handler)
        {
            ((UIElement)element).RemoveHandler(DragDropCompletedEvent, handler);
        }

        public static void AddDragOverHandler(DependencyObject element, DragEventHandler handler, bool handledEventsToo = false)
        {
            AddDragHandler(element, WpfDragDrop.DragOverEvent, handler, handledEventsToo);
        }

        public static void RemoveDragOverHandler(DependencyObject element, DragEventHandler handler)
        {
            RemoveWrapped(element, WpfDragDrop.DragOverEvent, handler);
        }

        public static void AddDragLeaveHandler(DependencyObject element, DragEventHandler handler, bool handledEventsToo = false)
        {
            AddDragHandler(element, WpfDragDrop.DragLeaveEvent, handler, handledEventsToo);
        }

        public static void RemoveDragLeaveHandler(DependencyObject element, DragEventHandler handler)
        {
            RemoveWrapped(element, WpfDragDrop.DragLeaveEvent, handler);
        }

        public static void AddDropHandler(DependencyObject element, DragEventHandler handler, bool handledEventsToo = false)
        {
            AddDragHandler(element, WpfDragDrop.DropEvent, handler, handledEventsToo);
        }

        public static void RemoveDropHandler(DependencyObject element, DragEventHandler handler)
        {
            RemoveWrapped(element, WpfDragDrop.DropEvent, handler);
        }

        public static void AddPreviewDropHandler(DependencyObject element, DragEventHandler handler, bool handledEventsToo = false)
        {
            AddDragHandler(element, WpfDragDrop.PreviewDropEvent, handler, handledEventsToo);
        }

        public static void RemovePreviewDropHandler(DependencyObject element, DragEventHandler handler)
        {
            RemoveWrapped(element, WpfDragDrop.PreviewDropEvent, handler);
        }

        public static void AddGiveFeedbackHandler(DependencyObject element, GiveFeedbackEventHandler handler, bool handledEventsToo = false)
        {
            System.Windows.GiveFeedbackEventHandler wrapper = (s, e) => handler(s, new GiveFeedbackEventArgs(e, WpfDragDrop.GiveFeedbackEvent));
            AddWrapped(element, WpfDragDrop.GiveFeedbackEvent, handler, wrapper, handledEventsToo);
        }

        public static void RemoveGiveFeedbackHandler(DependencyObject element, GiveFeedbackEventHandler handler)
        {
            RemoveWrapped(element, WpfDragDrop.GiveFeedbackEvent, handler);
        }

        public static void AddQueryContinueDragHandler(DependencyObject element, QueryContinueDragEventHandler handler, bool handledEventsToo = false)
        {
            System.Windows.QueryContinueDragEventHandler wrapper = (s, e) => handler(s, new QueryContinueDragEventArgs(e, WpfDragDrop.QueryContinueDragEvent));
            AddWrapped(element, WpfDragDrop.QueryContinueDragEvent, handler, wrapper, handledEventsToo);
        }

        public static void RemoveQueryContinueDragHandler(DependencyObject element, QueryContinueDragEventHandler handler)
        {
            RemoveWrapped(element, WpfDragDrop.QueryContinueDragEvent, handler);
        }

        private static void AddDragHandler(DependencyObject element, RoutedEvent routedEvent, DragEventHandler handler, bool handledEventsToo)
        {
            System.Windows.DragEventHandler wrapper = (s, e) => handler(s, new DragEventArgs(e, routedEvent));
            AddWrapped(element, routedEvent, handler, wrapper, handledEventsToo);
        }

        private static void AddWrapped(DependencyObject element, RoutedEvent routedEvent, Delegate handler, Delegate wrapper, bool handledEventsToo)
        {
            Wrappers[Tuple.Create((object)Tuple.Create(element, routedEvent), handler)] = wrapper;
            ((UIElement)element).AddHandler(routedEvent, wrapper, handledEventsToo);
        }

        private static void RemoveWrapped(DependencyObject element, RoutedEvent routedEvent, Delegate handler)
        {
            var key = Tuple.Create((object)Tuple.Create(element, routedEvent), handler);
            Delegate wrapper;
            if (Wrappers.TryGetValue(key, out wrapper))
            {
                Wrappers.Remove(key);
                ((UIElement)element).RemoveHandler(routedEvent, wrapper);
            }
        }

        private static void OnAllowDragChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as UIElement;
            if (element == null)
            {
                return;
            }

            element.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
            element.PreviewMouseMove -= OnPreviewMouseMove;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
                element.PreviewMouseMove += OnPreviewMouseMove;
            }
        }

        private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var element = (UIElement)sender;
            element.SetValue(StartPointProperty, e.GetPosition(element));
        }

        private static void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            var element = (UIElement)sender;
            var start = (Point?)element.GetValue(StartPointProperty);
            if (start == null || IsDragInProgress)
            {
                return;
            }

            if (e.LeftButton != MouseButtonState.Pressed)
            {
                element.ClearValue(StartPointProperty);
                return;
            }

            var position = e.GetPosition(element);
            if (Math.Abs(position.X - start.Value.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(position.Y - start.Value.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            element.ClearValue(StartPointProperty);
            var source = e.OriginalSource as UIElement ?? element;
            var args = new DragInitializeEventArgs(DragInitializeEvent, source, start.Value);
            source.RaiseEvent(args);
            if (args.Cancel || args.Data == null)
            {
                return;
            }

            IsDragInProgress = true;
            CurrentData = args.Data;
            DragDropEffects effects;
            try
            {
                effects = WpfDragDrop.DoDragDrop(element, args.Data, args.AllowedEffects);
            }
            finally
            {
                IsDragInProgress = false;
                CurrentData = null;
            }

            source.RaiseEvent(new DragDropCompletedEventArgs(DragDropCompletedEvent, source, args.Data, effects));
        }
    }

    /// <summary>The data object of a drag: data by format name; setting null removes a format.</summary>
    public class DragPayload : Telerik.Windows.DragDrop.Behaviors.IDragPayload
    {
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();

        /// <summary>A new, empty payload.</summary>
        public static Telerik.Windows.DragDrop.Behaviors.IDragPayload GetDragPayload(object dataConverter)
        {
            // The dataConverter argument is ignored, and every autoConvert flag below is ignored
            // too, so data is found only under the exact name it was set with; Telerik's payload
            // uses the given DataConverter to offer the data in further formats.
            return new DragPayload();
        }

        public object GetData(string format)
        {
            object value;
            return format != null && this.data.TryGetValue(format, out value) ? value : null;
        }

        public object GetData(Type format)
        {
            return this.GetData(format.FullName);
        }

        public object GetData(string format, bool autoConvert)
        {
            return this.GetData(format);
        }

        public bool GetDataPresent(string format)
        {
            return format != null && this.data.ContainsKey(format);
        }

        public bool GetDataPresent(Type format)
        {
            return this.GetDataPresent(format.FullName);
        }

        public bool GetDataPresent(string format, bool autoConvert)
        {
            return this.GetDataPresent(format);
        }

        public string[] GetFormats()
        {
            return new List<string>(this.data.Keys).ToArray();
        }

        public string[] GetFormats(bool autoConvert)
        {
            return this.GetFormats();
        }

        public void SetData(object value)
        {
            this.SetData(value.GetType(), value);
        }

        public void SetData(string format, object value)
        {
            if (value == null)
            {
                this.data.Remove(format);
            }
            else
            {
                this.data[format] = value;
            }
        }

        public void SetData(Type format, object value)
        {
            this.SetData(format.FullName, value);
        }

        public void SetData(string format, object value, bool autoConvert)
        {
            this.SetData(format, value);
        }
    }

    /// <summary>Reads drag data.</summary>
    public static class DataObjectHelper
    {
        public static object GetData(object dataObject, string format, bool autoConvert)
        {
            var data = dataObject as IDataObject;
            return data != null && data.GetDataPresent(format, autoConvert) ? data.GetData(format, autoConvert) : null;
        }
    }

    /// <summary>The data object of a drag.</summary>
    public static class DragDropPayloadManager
    {
        /// <summary>A new, empty payload.</summary>
        public static Telerik.Windows.DragDrop.Behaviors.IDragPayload GeneratePayload(object dataConverter)
        {
            // The dataConverter argument is ignored here, as in GetDragPayload, so no converted
            // formats are ever offered, unlike Telerik's GeneratePayload, which passes the
            // converter to the payload it builds.
            return new DragPayload();
        }

        public static void SetData(object payload, object format, object data)
        {
            var dataObject = payload as IDataObject;
            if (dataObject == null)
            {
                return;
            }

            var type = format as Type;
            dataObject.SetData(type != null ? type.FullName : format.ToString(), data);
        }

        /// <summary>The data of the given format (a name or a type), or null.</summary>
        public static object GetDataFromObject(object payload, object format)
        {
            var dataObject = payload as IDataObject;
            if (dataObject == null)
            {
                return null;
            }

            var type = format as Type;
            string name = type != null ? type.FullName : format.ToString();
            if (dataObject.GetDataPresent(name))
            {
                return dataObject.GetData(name);
            }

            return type != null && dataObject.GetDataPresent(type) ? dataObject.GetData(type) : null;
        }
    }
}
