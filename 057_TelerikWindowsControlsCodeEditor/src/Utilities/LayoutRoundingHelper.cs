/*
 * Turns on layout rounding for elements, either through an extension method or through an attached
 * EnableLayoutRounding property. Setting the property through the dependency system fires
 * EnableLayourRoundingPropertyChanged, which forwards the new value to SetEnableLayoutRounding.
 * That method writes UseLayoutRounding straight onto a FrameworkElement.
 */
#region Using Directives

using System;
using System.Windows;

#endregion

namespace Telerik.Windows.Controls.CodeEditor.Utilities
{
    public static class LayoutRoundingHelperExtensions
    {
        public static void EnableLayoutRounding(this UIElement element)
        {
            LayoutRoundingHelper.SetEnableLayoutRounding(element, true);
        }
    }

    public class LayoutRoundingHelper : DependencyObject
    {
        #region Fields

        /// <summary>
        /// Attached bool property, false by default; its change callback applies the value to the
        /// element.
        /// </summary>
        public static readonly DependencyProperty EnableLayoutRoundingProperty = DependencyProperty.RegisterAttached("EnableLayoutRounding", typeof(bool), typeof(LayoutRoundingHelper), new PropertyMetadata(false, EnableLayourRoundingPropertyChanged));

        #endregion

        #region Methods

        /// <summary>
        /// Writes UseLayoutRounding directly, not through the attached property. A UIElement that
        /// is not a FrameworkElement is left unchanged.
        /// </summary>
        public static void SetEnableLayoutRounding(UIElement element, bool value)
        {
            FrameworkElement frameworkElement = element as FrameworkElement;

            if (frameworkElement != null)
            {
                frameworkElement.UseLayoutRounding = value;
            }
        }

        /// <summary>
        /// Reads the attached property value, which is false unless it was set through the
        /// dependency system.
        /// </summary>
        public static bool GetEnableLayoutRounding(DependencyObject obj)
        {
            return (bool)obj.GetValue(EnableLayoutRoundingProperty);
        }

        #endregion

        #region Dependency Properties' Change Events

        private static void EnableLayourRoundingPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Only UIElements are accepted; attaching the property to any other DependencyObject
            // throws InvalidOperationException.
            if (sender is UIElement)
            {
                LayoutRoundingHelper.SetEnableLayoutRounding((UIElement)sender, (bool)e.NewValue);
            }
            else
            {
                throw new InvalidOperationException("LayoutRounding is supported only for UIElement objects");
            }
        }

        #endregion
    }
}
