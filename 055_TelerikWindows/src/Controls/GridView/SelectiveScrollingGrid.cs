/*
 * Lets grid children stay fixed or follow scrolling in a GridViewScrollViewer through two attached
 * properties. SelectiveScrollingOrientation binds a TranslateTransform on the child to the scroll
 * viewer's content offsets, which keeps the child in place along the axes it should not scroll on.
 * SelectiveScrollingClip waits for the element's Loaded event, then creates a proxy bound to the
 * horizontal offset. The proxy re-clips the element whenever the offset, the element's size, or an
 * arrange of the nearest ILayoutObserver ancestor changes. The proxy is kept in the element's Tag
 * so that setting false later can clear its binding.
 */
namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    using System.Windows.Media;
    using Telerik.Windows.Data;

    using System.Windows.Controls;

    using Telerik.Windows.Controls.GridView.Helpers;

    /// <summary>
    /// This class is a Grid which is able to override the logical clipping on its children.
    /// </summary>
    public class SelectiveScrollingGrid : Grid
    {
        /// <summary>
        /// Identifies the SelectiveScrollingClip attached property.
        /// </summary>
        public static readonly DependencyProperty SelectiveScrollingClipProperty = DependencyProperty.RegisterAttached("SelectiveScrollingClip", typeof(bool), typeof(SelectiveScrollingGrid), new PropertyMetadata(new PropertyChangedCallback(OnClipChanged)));

        /// <summary>
        /// Identifies the SelectiveScrollingOrientation attached property.
        /// </summary>
        public static readonly DependencyProperty SelectiveScrollingOrientationProperty = DependencyProperty.RegisterAttached("SelectiveScrollingOrientation", typeof(SelectiveScrollingOrientation), typeof(SelectiveScrollingGrid), new FrameworkPropertyMetadata(SelectiveScrollingOrientation.Both, OnOrientationChanged));

        /// <summary>
        /// Gets the value of ScrollingClip attached property.
        /// </summary>
        /// <param name="obj">The DependencyObject for which to retrieve the ScrollingClip property.</param>
        /// <returns>The value of the property.</returns>
        public static bool GetSelectiveScrollingClip(DependencyObject obj)
        {
            return (bool)obj.GetValue(SelectiveScrollingClipProperty);
        }

        /// <summary>
        /// Sets the value of the ScrollingClip attached property.
        /// </summary>
        /// <param name="obj">The DependencyObject for which to set the ScrollingClip property.</param>
        /// <param name="value">The value to set.</param>
        public static void SetSelectiveScrollingClip(DependencyObject obj, bool value)
        {
            obj.SetValue(SelectiveScrollingClipProperty, value);
        }

        /// <summary>
        /// Gets the value of SelectiveScrollingOrientation.
        /// </summary>
        /// <param name="obj">The DependencyObject for which to retrieve the SelectiveScrollingOrientation property.</param>
        /// <returns>The specified <see cref="SelectiveScrollingOrientation"/> value.</returns>
        public static SelectiveScrollingOrientation GetSelectiveScrollingOrientation(DependencyObject obj)
        {
            return (SelectiveScrollingOrientation)obj.GetValue(SelectiveScrollingOrientationProperty);
        }

        /// <summary>
        /// Sets the value of SelectiveScrollingOrientation.
        /// </summary>
        /// <param name="obj">The DependencyObject for which to set the SelectiveScrollingOrientation property.</param>
        /// <param name="value">The value to set.</param>
        public static void SetSelectiveScrollingOrientation(DependencyObject obj, SelectiveScrollingOrientation value)
        {
            obj.SetValue(SelectiveScrollingOrientationProperty, value);
        }

        private static void OnClipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = d as FrameworkElement;

            // True defers binding to Loaded because the GridViewScrollViewer is looked up among
            // the element's ancestors. False removes the offset binding and any pending Loaded
            // handler.
            if ((bool)e.NewValue)
            {
                element.Loaded += BindClippingOnElementLoaded;
            }
            else
            {
                ClearClippingBinding(element);
            }
        }

        private static void ClearClippingBinding(FrameworkElement element)
        {
            if (element == null)
            {
                return;
            }

            // The Tag holds the pair created by BindClipping; any other Tag content is ignored.
            var pair = element.Tag as Pair<LayoutAwareBindingHelperProxy<FrameworkElement>, BindingHelperProxy<TranslateTransform>>;
            if (pair != null && pair.First != null)
            {
                // Clearing the proxy's offset property drops its binding, and the value falls back
                // to its default of 0. This raises the offset callback once more if the value was
                // not already 0.
                pair.First.ClearValue(BindingHelperProxy<FrameworkElement>.ContentHorizontalOffsetProperty);
            }

            element.Loaded -= BindClippingOnElementLoaded;
        }

        private static void BindClippingOnElementLoaded(object sender, RoutedEventArgs e)
        {
            var element = sender as FrameworkElement;
            if (element != null)
            {
                // Unsubscribed first, so binding happens only on the first Loaded after the
                // property turned true.
                element.Loaded -= BindClippingOnElementLoaded;

                var scrollViewer = element.ParentOfType<GridViewScrollViewer>();
                // Without a GridViewScrollViewer ancestor nothing is bound. The handler is already
                // removed, so a later load does not retry.
                if (scrollViewer != null)
                {
                    BindClipping(element, scrollViewer);
                }
            }
        }

        private static ILayoutObserver GetLayoutObserver(UIElement element)
        {
            if (element == null)
            {
                return null;
            }

            // Walks upward through visual parents, falling back to the logical Parent where a
            // visual parent is missing. It stops at the first ILayoutObserver, or returns null
            // when both links end.
            var parent = VisualTreeHelper.GetParent(element);
            while (parent != null && !(parent is ILayoutObserver))
            {
                var tempParent = VisualTreeHelper.GetParent(parent);
                if (tempParent != null)
                {
                    parent = tempParent;
                    continue;
                }

                var frameworkElement = parent as FrameworkElement;
                if (frameworkElement != null)
                {
                    parent = frameworkElement.Parent;
                    continue;
                }

                break;
            }

            return parent as ILayoutObserver;
        }

        private static void BindClipping(FrameworkElement element, GridViewScrollViewer scrollViewer)
        {
            // The horizontal callback clips the element to a rect that starts at the scroll offset
            // and is one pixel larger than the element on each axis. For example, offset 120 on a
            // 300x40 element gives the clip (120, 0, 301, 41). Hidden or zero-sized elements get
            // no clip, and the vertical callback does nothing.
            LayoutAwareBindingHelperProxy<FrameworkElement> proxy = new LayoutAwareBindingHelperProxy<FrameworkElement>(element, GetLayoutObserver(element), (s, oldValue, newValue) =>
            {
                if (s.Visibility == Visibility.Visible && (s.ActualHeight > 0 || s.ActualWidth > 0))
                {
                    s.Clip = new RectangleGeometry() { Rect = new Rect((double)newValue, 0, s.ActualWidth + 1, s.ActualHeight + 1) };
                }
                else
                {
                    s.Clip = null;
                }
            }, (s, oldValue, newValue) => { });

            if (element != null)
            {
                // An existing pair in the Tag is reused, so only its First slot changes; any other
                // Tag value is overwritten.
                if (!(element.Tag is Pair<LayoutAwareBindingHelperProxy<FrameworkElement>, BindingHelperProxy<TranslateTransform>>))
                {
                    element.Tag = new Pair<LayoutAwareBindingHelperProxy<FrameworkElement>, BindingHelperProxy<TranslateTransform>>();
                }

                ((Pair<LayoutAwareBindingHelperProxy<FrameworkElement>, BindingHelperProxy<TranslateTransform>>)element.Tag).First = proxy;
            }

            // The binding is set after the proxy is constructed, and the constructor already ran
            // the callback with the default offset of 0. The binding then pushes the real offset
            // if it differs from 0.
            Binding binding = new Binding("ContentHorizontalOffset") { Source = scrollViewer };
            proxy.SetBinding(BindingHelperProxy<FrameworkElement>.ContentHorizontalOffsetProperty, binding);
        }

        private static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = d as UIElement;
            // Each change rebinds from scratch. If the element has no GridViewScrollViewer
            // ancestor yet, nothing is bound, and the default Both never reaches this callback
            // unless it is set explicitly after another value.
            var orientation = (SelectiveScrollingOrientation)e.NewValue;
            var scrollViewer = element.ParentOfType<GridViewScrollViewer>();
            if (scrollViewer != null && element != null)
            {
                BindTranslateTransform(element, orientation, scrollViewer);
            }
        }

        private static void BindTranslateTransform(UIElement element, SelectiveScrollingOrientation orientation, GridViewScrollViewer scrollViewer)
        {
            // Bindings on whatever RenderTransform is present are cleared first, so a previous
            // TranslateTransform stops following the offsets before it is replaced.
            var transform = element.RenderTransform;
            if (transform != null)
            {
                BindingOperations.ClearBinding(transform, TranslateTransform.XProperty);
                BindingOperations.ClearBinding(transform, TranslateTransform.YProperty);
            }

            // Both means the element scrolls normally, so no compensating transform is used and
            // any existing RenderTransform is removed.
            if (orientation == SelectiveScrollingOrientation.Both)
            {
                element.RenderTransform = null;
                return;
            }

            var translateTransform = new TranslateTransform();
            // X follows the horizontal offset unless the orientation is Horizontal, and Y follows
            // the vertical offset unless it is Vertical. For example, Vertical binds only X, so
            // the element stays put horizontally while scrolling vertically with the content.
            if (orientation != SelectiveScrollingOrientation.Horizontal)
            {
                var contentHorizontalOffsetBinding = new Binding("ContentHorizontalOffset") { Source = scrollViewer };
                BindingOperations.SetBinding(translateTransform, TranslateTransform.XProperty, contentHorizontalOffsetBinding);
            }


            if (orientation != SelectiveScrollingOrientation.Vertical)
            {
                var contentVerticalOffsetBinding = new Binding("ContentVerticalOffset") { Source = scrollViewer };
                BindingOperations.SetBinding(translateTransform, TranslateTransform.YProperty, contentVerticalOffsetBinding);
            }

            element.RenderTransform = translateTransform;
        }

        /// <summary>
        /// An element used only as a binding target: changes to its bound offset properties are
        /// routed to the callbacks together with the stored TargetProperty object.
        /// </summary>
        private class BindingHelperProxy<T> : FrameworkElement where T : class
        {
            public static readonly DependencyProperty ContentHorizontalOffsetProperty =
                DependencyProperty.Register("ContentHorizontalOffset", typeof(double),
                                            typeof(BindingHelperProxy<T>),
                                            new PropertyMetadata(OnContentHorizontalOffsetChanged));

            public static readonly DependencyProperty ContentVerticalOffsetProperty =
                DependencyProperty.Register("ContentVerticalOffset", typeof(double),
                                            typeof(BindingHelperProxy<T>),
                                            new PropertyMetadata(OnContentVerticalOffsetChanged));

            protected T TargetProperty { get; private set; }

            protected Action<T, object, object> ContentHorizontalOffsetCallback { get; private set; }

            protected Action<T, object, object> ContentVerticalOffsetCallback { get; private set; }

            public BindingHelperProxy(T targetProperty, Action<T, object, object> contentHorizontalOffsetCallback, Action<T, object, object> contentVerticalOffsetCallback)
            {
                this.TargetProperty = targetProperty;
                this.ContentHorizontalOffsetCallback = contentHorizontalOffsetCallback;
                this.ContentVerticalOffsetCallback = contentVerticalOffsetCallback;
            }

            private static void OnContentHorizontalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                var proxy = (BindingHelperProxy<T>)d;
                // Passes the stored target plus the old and new offsets to the callback given at
                // construction.
                proxy.ContentHorizontalOffsetCallback(proxy.TargetProperty, e.OldValue, e.NewValue);
            }

            private static void OnContentVerticalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                var proxy = (BindingHelperProxy<T>)d;
                proxy.ContentVerticalOffsetCallback(proxy.TargetProperty, e.OldValue, e.NewValue);
            }
        }

        /// <summary>
        /// Also runs the callbacks when the target's size changes and after each arrange reported
        /// by the observer, so the clip tracks the element's size as well as the offset.
        /// </summary>
        private class LayoutAwareBindingHelperProxy<T> : BindingHelperProxy<T>
            where T : FrameworkElement
        {
            public LayoutAwareBindingHelperProxy(T targetProperty, ILayoutObserver observer, Action<T, object, object> contentHorizontalOffsetCallback, Action<T, object, object> contentVerticalOffsetCallback)
                : base(targetProperty, contentHorizontalOffsetCallback, contentVerticalOffsetCallback)
            {
                targetProperty.SizeChanged += this.TargetProperty_SizeChanged;
                // Requires a non-null observer, which calls UpdateValues after each arrange.
                observer.SubscribeToArrange(this.UpdateValues);

                // Runs once immediately, so the target is clipped from the current offset, still
                // the default 0, before any binding is set.
                this.UpdateValues();
            }

            private void TargetProperty_SizeChanged(object sender, SizeChangedEventArgs e)
            {
                this.UpdateValues();
            }

            private void UpdateValues()
            {
                if (this.ContentHorizontalOffsetCallback != null)
                {
                    // Passes the current offset as the new value; the old value argument is always
                    // 0 here.
                    this.ContentHorizontalOffsetCallback(this.TargetProperty, 0, this.GetValue(ContentHorizontalOffsetProperty));
                }

                if (this.ContentVerticalOffsetCallback != null)
                {
                    this.ContentVerticalOffsetCallback(this.TargetProperty, 0, this.GetValue(ContentVerticalOffsetProperty));
                }
            }
        }
    }
}
