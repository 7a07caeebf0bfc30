// Stand-in for the control core's visual tree helpers (Telerik.Windows.Controls): finding parents, children and
// named template parts, hit testing, and safe transforms between elements.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>Walks the visual tree.</summary>
    public static class ParentOfTypeExtensions
    {
        /// <summary>The nearest ancestor of the type (not the element itself), or null.</summary>
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            return element.GetParents().OfType<T>().FirstOrDefault();
        }

        /// <summary>The ancestors of the element, nearest first (visual parents, or logical ones where there is none).</summary>
        public static IEnumerable<DependencyObject> GetParents(this DependencyObject element)
        {
            var current = element == null ? null : GetParent(element);
            while (current != null)
            {
                yield return current;
                current = GetParent(current);
            }
        }

        /// <summary>The visual parent of the element, or its logical parent where it has no visual one.</summary>
        public static DependencyObject GetParent(this DependencyObject element)
        {
            DependencyObject parent = null;
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
            {
                parent = VisualTreeHelper.GetParent(element);
            }

            if (parent == null)
            {
                var frameworkElement = element as FrameworkElement;
                parent = frameworkElement != null ? (frameworkElement.Parent ?? frameworkElement.TemplatedParent) : LogicalTreeHelper.GetParent(element);
            }

            return parent;
        }

        /// <summary>The nearest visual ancestor of the type, or null.</summary>
        public static T GetVisualParent<T>(this DependencyObject element) where T : DependencyObject
        {
            return element.ParentOfType<T>();
        }
    }

    /// <summary>Finds descendants.</summary>
    public static class ChildrenOfTypeExtensions
    {
        /// <summary>The first visual descendant of the type (breadth first), or null.</summary>
        public static T FindChildByType<T>(this DependencyObject element) where T : DependencyObject
        {
            return element.ChildrenOfType<T>().FirstOrDefault();
        }

        /// <summary>All visual descendants of the type, breadth first.</summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            return element.GetChildren().OfType<T>();
        }

        /// <summary>All visual descendants, breadth first.</summary>
        public static IEnumerable<DependencyObject> GetChildren(this DependencyObject element)
        {
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                if (!(current is Visual || current is System.Windows.Media.Media3D.Visual3D))
                {
                    continue;
                }

                int count = VisualTreeHelper.GetChildrenCount(current);
                for (int i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    yield return child;
                    queue.Enqueue(child);
                }
            }
        }

        /// <summary>Visual descendants of the type, not looking inside elements of the stop type.</summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element, Type stopAt) where T : DependencyObject
        {
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(element);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                int count = current is Visual ? VisualTreeHelper.GetChildrenCount(current) : 0;
                for (int i = 0; i < count; i++)
                {
                    var child = VisualTreeHelper.GetChild(current, i);
                    if (child is T)
                    {
                        yield return (T)child;
                    }

                    if (stopAt == null || !stopAt.IsInstanceOfType(child))
                    {
                        queue.Enqueue(child);
                    }
                }
            }
        }

        /// <summary>The ancestors of the type, nearest first.</summary>
        public static IEnumerable<T> GetAncestors<T>(this DependencyObject element) where T : DependencyObject
        {
            return element.GetParents().OfType<T>();
        }

        /// <summary>The bindings of the element (and, when asked, its descendants) whose data is the given data context or item.</summary>
        public static List<BindingExpression> GetBindingExpressionFromSingleElement(this FrameworkElement element, object dataContext, object dataItem, bool includeDescendants)
        {
            var result = new List<BindingExpression>();
            var elements = new List<DependencyObject> { element };
            if (includeDescendants)
            {
                elements.AddRange(element.GetChildren());
            }

            foreach (var current in elements)
            {
                var enumerator = current.GetLocalValueEnumerator();
                while (enumerator.MoveNext())
                {
                    var expression = BindingOperations.GetBindingExpression(current, enumerator.Current.Property);
                    if (expression != null && (expression.DataItem == dataContext || expression.DataItem == dataItem))
                    {
                        result.Add(expression);
                    }
                }
            }

            return result;
        }

        /// <summary>The descendant with the name, or null.</summary>
        public static FrameworkElement GetChildByName(this DependencyObject element, string name)
        {
            return element.GetChildren().OfType<FrameworkElement>().FirstOrDefault(e => e.Name == name);
        }
    }

    /// <summary>Items control helpers.</summary>
    public static class ItemsControlExtensions
    {
        /// <summary>The panel that hosts the items of the control, or null.</summary>
        public static Panel GetItemsPanel(this ItemsControl itemsControl)
        {
            var presenter = itemsControl.ChildrenOfType<ItemsPresenter>().FirstOrDefault();
            return presenter != null && VisualTreeHelper.GetChildrenCount(presenter) > 0 ? VisualTreeHelper.GetChild(presenter, 0) as Panel : null;
        }
    }

    /// <summary>Hit testing and transforms.</summary>
    public static class VisualTreeHelperExtensions
    {
        /// <summary>The elements of the type under the point (relative to the element), topmost first.</summary>
        public static IEnumerable<T> GetElementsInHostCoordinates<T>(this UIElement element, Point point) where T : DependencyObject
        {
            return GetHitElements<T>(element, new PointHitTestParameters(point));
        }

        /// <summary>The elements of the type that the rectangle (relative to the element) touches.</summary>
        public static IEnumerable<T> GetElementsInHostCoordinates<T>(this UIElement element, Rect rect) where T : DependencyObject
        {
            return GetHitElements<T>(element, new GeometryHitTestParameters(new RectangleGeometry(rect)));
        }

        private static IEnumerable<T> GetHitElements<T>(UIElement element, HitTestParameters parameters) where T : DependencyObject
        {
            var result = new List<T>();
            if (element == null)
            {
                return result;
            }

            VisualTreeHelper.HitTest(
                element,
                null,
                hit =>
                {
                    for (var current = hit.VisualHit; current != null && current != element; current = VisualTreeHelper.GetParent(current))
                    {
                        var match = current as T;
                        if (match != null && !result.Contains(match))
                        {
                            result.Add(match);
                        }
                    }

                    var self = element as T;
                    if (self != null && !result.Contains(self))
                    {
                        result.Add(self);
                    }

                    return HitTestResultBehavior.Continue;
                },
                parameters);
            return result;
        }

        /// <summary>The transform from the element to the other one; identity when they share no tree.</summary>
        public static GeneralTransform TransformToVisualSafe(this UIElement element, UIElement visual)
        {
            if (element == null || visual == null)
            {
                return Transform.Identity;
            }

            try
            {
                return element.TransformToVisual(visual);
            }
            catch (InvalidOperationException)
            {
                return Transform.Identity;
            }
        }

        /// <summary>Removes the validation error template of the element (it shows errors its own way).</summary>
        public static T RemoveErrorTemplate<T>(this T element) where T : FrameworkElement
        {
            Validation.SetErrorTemplate(element, null);
            return element;
        }
    }
}
