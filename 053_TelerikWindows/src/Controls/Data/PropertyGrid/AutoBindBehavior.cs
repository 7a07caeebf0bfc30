/*
 * Lets markup name a dependency property of an editor so it is bound automatically to the property
 * shown by its enclosing PropertyGridField. Setting the attached string resolves the static
 * "<name>Property" field by reflection and hooks Loaded, which calls BindEditor. BindEditor picks
 * a property-set binding when the grid has a PropertySetViewModel and a PropertySetMode other than
 * None, and an item binding otherwise. If the definition carries its own Binding, only that
 * binding's Mode is copied over. The first Unloaded detaches the Loaded hook.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Provides editor auto binding capabilities.
    /// </summary>
    public static class AutoBindBehavior
    {
        /// <summary>
        /// Identifies the UpdateBindingOnElementLoaded attached property.
        /// </summary>
        public static readonly DependencyProperty UpdateBindingOnElementLoadedProperty =
            DependencyProperty.RegisterAttached("UpdateBindingOnElementLoaded", typeof(string), typeof(AutoBindBehavior),
                new PropertyMetadata(OnUpdateBindingOnElementLoaded));

        /// <summary>
        /// Gets the UpdateBindingOnElementLoaded property value.
        /// </summary>
        /// <param name="frameworkElement">The element on which to get the value of the property.</param>
        public static string GetUpdateBindingOnElementLoaded(FrameworkElement frameworkElement)
        {
            return (string)frameworkElement.GetValue(UpdateBindingOnElementLoadedProperty);
        }

        /// <summary>
        /// Sets the UpdateBindingOnElementLoaded property value.
        /// </summary>
        /// <param name="frameworkElement">The element on which to set the value of the property.</param>
        /// <param name="value">The value to set.</param>
        public static void SetUpdateBindingOnElementLoaded(FrameworkElement frameworkElement, string value)
        {
            frameworkElement.SetValue(UpdateBindingOnElementLoadedProperty, value);
        }

        /// <summary>
        /// OnUpdateBindingOnElementLoaded is called when the UpdateBindingOnElementLoaded property has changed.
        /// </summary>
        private static void OnUpdateBindingOnElementLoaded(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement editorElement = d as FrameworkElement;
            if (editorElement != null)
            {
                // A value of "Text" looks up the public static field "TextProperty", and
                // FlattenHierarchy lets the lookup reach fields declared on base classes.
                var targetElementDPFieldInfo = editorElement.GetType().GetField((string)e.NewValue + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                // The field is static, so the instance passed to GetValue is ignored; if the field
                // holds anything other than a DependencyProperty, the cast yields null.
                var targetElementDP = targetElementDPFieldInfo.GetValue(editorElement) as DependencyProperty;

                // Binding is deferred to Loaded so that the ancestor lookup in BindEditor runs
                // once the element is placed in its tree.
                RoutedEventHandler loadedHandler = (object s, RoutedEventArgs args) =>
                {
                    BindEditor(editorElement, targetElementDP);
                };
                editorElement.Loaded += loadedHandler;

                // After the first Unloaded, the Loaded handler is removed, so a later Loaded does
                // not bind again; the Unloaded handler itself stays attached.
                RoutedEventHandler unloadedHandler = (object s, RoutedEventArgs args) =>
                {
                    editorElement.Loaded -= loadedHandler;
                };
                editorElement.Unloaded += unloadedHandler;
            }
        }

        private static void BindEditor(FrameworkElement editorElement, DependencyProperty targetElementDP)
        {
            // Nothing is bound unless there is an ancestor PropertyGridField whose DataContext is
            // a PropertyDefinition and which has a parent grid.
            if (editorElement.ParentOfType<PropertyGridField>() != null)
            {
                PropertyGridField parentField = editorElement.ParentOfType<PropertyGridField>();

                PropertyDefinition def = parentField.DataContext as PropertyDefinition;
                if (def != null && parentField.ParentPropertyGrid != null)
                {
                    BindingBase binding = null;
                    // In property-set mode, the type comes from the first PropertyInfos entry
                    // named like def.SourceProperty; First throws if there is no such entry.
                    if (parentField.ParentPropertyGrid.PropertySetViewModel != null && parentField.ParentPropertyGrid.PropertySetMode != PropertySetOperation.None)
                    {
                        binding = PropertyGridEditorFactory.CreatePropertySetBinding(def, parentField.ParentPropertyGrid, parentField.ParentPropertyGrid.PropertySetViewModel.PropertyInfos.Where(pi => pi.PropertyName == def.SourceProperty.Name).First().PropertyType);
                    }
                    else
                    {
                        // Otherwise the type is worked out from the definition and the grid's
                        // current Item.
                        Type propertyType = PropertyGridEditorFactory.DeterminePropertyType(def, parentField.ParentPropertyGrid.Item);
                        binding = PropertyGridEditorFactory.CreateItemBinding(def, parentField.ParentPropertyGrid, propertyType);
                    }

                    // Only Mode is taken from a custom Binding, and only when both it and the
                    // created binding are plain Binding objects; its path and other settings are
                    // not used.
                    Binding customBinding = def.Binding as Binding;
                    if (customBinding != null)
                    {
                        if (binding != null && binding is Binding)
                        {
                            (binding as Binding).Mode = customBinding.Mode;
                        }
                    }

                    if (binding != null)
                    {
                        // SetBinding replaces any binding already on the target property, so each
                        // Loaded rebinds from the current definition.
                        editorElement.SetBinding(targetElementDP, binding);
                    }
                }
            }
        }
    }
}
