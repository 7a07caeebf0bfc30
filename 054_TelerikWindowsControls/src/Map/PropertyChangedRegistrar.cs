/*
 * Lets code react when a property of a FrameworkElement changes. It does this by registering an
 * attached dependency property with a unique name whose change callback runs, then binding that
 * property one-way to the element's property path. Call RegisterListener first to get the listener
 * property, then call RegisterForNotification for each element to watch.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Map
{
    internal static class PropertyChangedRegistrar
    {
        public static DependencyProperty RegisterListener(string propertyPath, Type type, PropertyChangedCallback callback)
        {
            var now = DateTime.Now;
            long milliseconds = now.Ticks;

            var typeName = type.Name.Replace('.', '_');
            // The name joins the type name with its dots replaced, the property path and the
            // current tick count.
            var dependencyName = string.Format("Listener{0}{1}{2}", typeName, propertyPath, milliseconds);
            DependencyProperty result = null;

            while (true)
            {
                try
                {
                    result = DependencyProperty.RegisterAttached(dependencyName, typeof(object), type, new PropertyMetadata(callback));
                    break;
                }
                catch
                {
                    // If registration throws, for example because the name is taken, it retries
                    // with a fresh tick count until one registers.
                    milliseconds = DateTime.Now.Ticks;
                    dependencyName = string.Format("Listener{0}{1}{2}", typeName, propertyPath, milliseconds);
                }
            }

            return result;
        }

        public static void RegisterForNotification(this FrameworkElement element, string propertyPath, DependencyProperty listener)
        {
            Binding binding = new Binding(propertyPath)
            {
                Mode = BindingMode.OneWay,
                Source = element
            };
            // The element itself is the binding source, so every change along the path fires the
            // callback.
            element.SetBinding(listener, binding);
        }
    }
}
