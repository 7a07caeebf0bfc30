/*
 * Offers two static helpers, one checking the operating system version and one walking from an
 * element up through its ancestors.
 */
namespace Telerik.Windows.Controls.CodeEditor.Touch.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Media;

    internal class ApplicationHelper
    {
        internal static bool IsWindows8
        {
            get
            {
                // True only for version 6.2 exactly; 6.3 or 10.0 give false.
                int osMajor = Environment.OSVersion.Version.Major;
                int osMinor = Environment.OSVersion.Version.Minor;
                if (osMajor == 6 && osMinor == 2)
                {
                    return true;
                }

                return false;
            }
        }

        internal static IEnumerable<DependencyObject> GetParents(DependencyObject element)
        {
            while (element != null)
            {
                DependencyObject parent = VisualTreeHelper.GetParent(element);
                FrameworkElement childElement = element as FrameworkElement;
                // With no visual parent, a FrameworkElement's logical Parent is used so the walk
                // goes on; each element is yielded before its parent, and the walk stops after an
                // element that has neither.
                if (parent == null && childElement != null)
                {
                    parent = childElement.Parent;
                }

                yield return element;
                element = parent;
            }
        }
    }
}
