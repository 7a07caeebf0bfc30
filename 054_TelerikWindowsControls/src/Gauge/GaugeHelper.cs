/*
 * Static helpers shared by the gauge controls for sizing fallbacks, resource lookup, theme
 * resolution, mouse hit tests and style merging. FindResource searches a fixed chain: application
 * resources, the main window, the element's ancestors, the nearest parent GaugeBase, and finally a
 * default theme dictionary that is loaded once and cached in a static field. GetElementTheme
 * builds on GetParentTheme, which climbs the element's parents, and then falls back to the
 * application theme and a named default theme. MergeStyles creates a new Style from two existing
 * ones and changes neither input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls.DataVisualization.Common;

namespace Telerik.Windows.Controls.Gauge
{
    internal static class GaugeHelper
    {
        /// <summary>
        /// Stays null until a lookup misses every earlier source, then holds the loaded default
        /// theme for all later calls.
        /// </summary>
        private static ResourceDictionary defaultThemeResourceDictionary;

        /// <summary>
        /// Only infinite dimensions become 100, so an unbounded measure of ∞ × 40 yields 100 × 40;
        /// finite values, zero and NaN pass through unchanged.
        /// </summary>
        internal static Size CoerceSize(Size availableSize)
        {
            Size resultSize = availableSize;
            if (double.IsInfinity(resultSize.Width))
            {
                resultSize.Width = 100;
            }

            if (double.IsInfinity(resultSize.Height))
            {
                resultSize.Height = 100;
            }

            return resultSize;
        }

        internal static Uri GetDefaultThemeUri()
        {
            string assemblyName = AssemblyHelper.SimpleName;
            // Relative component path into this assembly's Themes folder, with the assembly
            // segment taken from AssemblyHelper.SimpleName.
            string url = string.Format("/{0};component/Themes/GenericOfficeBlack.xaml", assemblyName);
            return new Uri(url, UriKind.Relative);
        }

        internal static TResourceType FindResource<TResourceType>(this FrameworkElement element, object resourceKey)
        {
            object resource = null;
            // With no current Application, the application and main-window checks are skipped and
            // the search continues with the element's ancestors.
            if (Application.Current != null)
            {
                if (Application.Current.Resources.Contains(resourceKey))
                {
                    return (TResourceType)Application.Current.Resources[resourceKey];
                }

                FrameworkElement mainWindow = Application.Current.MainWindow;
                if (mainWindow != null)
                {
                    resource = mainWindow.TryFindResource(resourceKey);
                    if (resource != null)
                    {
                        return (TResourceType)resource;
                    }
                }
            }

            // A resource found here but of another type throws InvalidCastException at the cast. A
            // miss on every source returns default(TResourceType), which is null for reference
            // types.
            resource = element.FindResourceInParent(resourceKey);
            if (resource != null)
            {
                return (TResourceType)resource;
            }

            GaugeBase parentGauge = element.GetParent<GaugeBase>();
            if (parentGauge != null && parentGauge.Resources != null && parentGauge.Resources.Contains(resourceKey))
            {
                return (TResourceType)parentGauge.Resources[resourceKey];
            }
            
            if (defaultThemeResourceDictionary == null)
            {
                Uri url = GetDefaultThemeUri();
                defaultThemeResourceDictionary = new ResourceDictionary { Source = url };
            }

            if (defaultThemeResourceDictionary.Contains(resourceKey))
            {
                return (TResourceType)defaultThemeResourceDictionary[resourceKey];
            }

            return default(TResourceType);
        }
        
        internal static object FindResourceInParent(this FrameworkElement element, object resourceName)
        {
            object resource = null;
            // Returns the first non-null TryFindResource result, in the order GetAncestors yields
            // the ancestors, or null if none matches.
            var elementParents = element.GetAncestors<FrameworkElement>();
            foreach (var item in elementParents)
            {
                resource = item.TryFindResource(resourceName);
                if (resource != null)
                {
                    break;
                }
            }

            return resource;
        }

        internal static bool CheckMouseEvent(MouseButtonEventArgs e, FrameworkElement element)
        {
            // The position is taken relative to the element and hit-tested against that element's
            // visual subtree; a non-null result means the pointer is over it.
            Point point = e.GetPosition(element);
            var test = VisualTreeHelper.HitTest(element, point);
            if (test != null)
            {
                return true;
            }

            return false;
        }

        internal static Theme GetElementTheme(this FrameworkElement element)
        {
            // The fallback order is the first themed ancestor, then the application-wide theme,
            // then the theme registered as "OfficeBlack".
            Theme theme = GaugeHelper.GetParentTheme(element);
            if (theme == null)
            {
                theme = StyleManager.ApplicationTheme;
                if (theme == null)
                {
                    theme = ThemeManager.FromName("OfficeBlack");
                }
            }

            return theme;
        }

        internal static Theme GetParentTheme(this FrameworkElement element)
        {
            // StyleManager.GetTheme returns null for parents without a theme, and OfType<Theme>
            // drops those nulls, so the first IThemable parent that has a theme wins.
            Theme theme = element.GetParents().Cast<DependencyObject>().OfType<IThemable>().Select(d => (DependencyObject)d).OfType<DependencyObject>().Select(d => StyleManager.GetTheme(d)).OfType<Theme>().FirstOrDefault();
            // If no themed ancestor is found for an IndicatorGroup, the search runs again starting
            // from its Parent.
            if (theme == null && element is IndicatorGroup && element.Parent != null)
            {
                FrameworkElement parent = element.Parent as FrameworkElement;
                if (parent != null)
                {
                    theme = GaugeHelper.GetParentTheme(parent);
                }
            }

            return theme;
        }

        /// <summary>
        /// Determines whether the theme must be reset.
        /// </summary>
        /// <returns></returns>
        internal static bool ShouldResetTheme(DependencyObject owner)
        {
            // Returns true when the owner has its own theme, or when an application theme other
            // than Office_BlackTheme is set. Otherwise it returns false.
            bool shouldResetTheme = false;
            if (StyleManager.GetTheme(owner) != null)
            {
                shouldResetTheme = true;
            }

            if (StyleManager.ApplicationTheme != null && !(StyleManager.ApplicationTheme is Office_BlackTheme))
            {
                shouldResetTheme = true;
            }
            
            return shouldResetTheme;
        }

        internal static Style MergeStyles(Style style1, Style style2)
        {
            // Only Setters are copied, into a new Style that targets style1's TargetType.
            Style style = new Style(style1.TargetType);
            foreach (Setter setter in style1.Setters)
            {
                Setter newSetter = new Setter(setter.Property, setter.Value);
                style.Setters.Add(newSetter);
            }

            foreach (Setter setter in style2.Setters)
            {
                // style2 wins on conflicts: if style1 sets Width=10 and style2 sets Width=20, the
                // old setter is removed first, so the merged style holds only Width=20.
                var toRemove = style.Setters.Cast<Setter>().Where(s => s.Property == setter.Property).FirstOrDefault();
                if (toRemove != null)
                {
                    style.Setters.Remove(toRemove);
                }

                Setter newSetter = new Setter(setter.Property, setter.Value);
                style.Setters.Add(newSetter);
            }

            return style;
        }
    }
}
