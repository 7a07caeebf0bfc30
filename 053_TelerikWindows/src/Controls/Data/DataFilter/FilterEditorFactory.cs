/*
 * Builds the default editor control for a property type and binds it two-way to a "Value" path
 * resolved against the editor's DataContext. CreateEditor chooses the control by type: a text
 * editor for strings, a date picker for DateTime, a text box for TimeSpan, a check box for bool, a
 * combo box for enums and a text box for anything else. The converters turn
 * OperatorValueFilterDescriptorBase.UnsetValue, which marks a filter without a value, into
 * something each control can show, and turn empty input back into UnsetValue.
 * IsCoreFrameworkElement separately tells whether an element's type comes from the
 * PresentationFramework assembly.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls.Filtering.Editors;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Data.DataFilter
{
    internal static class FilterEditorFactory
    {
        /// <summary>
        /// Example: a TextBox's assembly full name begins "PresentationFramework," so the first
        /// comma-separated part matches and the result is true; null or a non-FrameworkElement
        /// gives false.
        /// </summary>
        public static bool IsCoreFrameworkElement(object element)
        {
            FrameworkElement frameworkElement = element as FrameworkElement;
            
            if (frameworkElement != null)
            {
                string assemblyName = frameworkElement.GetType().Assembly.FullName.Split(',')[0];

                return assemblyName == "PresentationFramework";
            }

            return false;
        }

        public static FrameworkElement CreateEditor(ItemPropertyDefinition itemPropertyDefinition)
        {
            // Nullable forms are matched only for DateTime, TimeSpan and bool; a nullable enum
            // fails IsEnum and gets the default text box.
            Type propertyType = itemPropertyDefinition.PropertyType;

            FrameworkElement element;
            if (propertyType == typeof(string))
            {
                element = CreateStringEditor();
            }
            else if (propertyType == typeof(DateTime) || propertyType == typeof(DateTime?))
            {
                element = CreateDateTimeEditor();
            }
            else if (propertyType == typeof(TimeSpan) || propertyType == typeof(TimeSpan?))
            {
                element = CreateTimeSpanEditor();
            }
            else if (propertyType == typeof(bool) || propertyType == typeof(bool?))
            {
                // The type is passed so the check box can be three-state for bool?.
                element = CreateBooleanEditor(propertyType);
            }
            else if (propertyType.IsEnum)
            {
                element = CreateEnumEditor(propertyType);
            }
            else
            {
                element = CreateDefaultEditor();
            }

            return element;
        }

        #region Editor Factories

        private static FrameworkElement CreateStringEditor()
        {
            var editor = new StringFilterEditor();

            // The converter shows UnsetValue or null as empty text and turns empty text back into
            // UnsetValue.
            var bindingToText = new Binding("Value")
            {
                Mode = BindingMode.TwoWay,
                FallbackValue = string.Empty,
                Converter = new StringFilterEditorConverter()
            };

            editor.SetBinding(StringFilterEditor.TextProperty, bindingToText);

            var bindingToIsCaseSensitive = new Binding("IsCaseSensitive")
            {
                Mode = BindingMode.TwoWay,
                FallbackValue = false
            };

            editor.SetBinding(StringFilterEditor.IsCaseSensitiveProperty, bindingToIsCaseSensitive);

            return editor;
        }

        private static FrameworkElement CreateDateTimeEditor()
        {
            var editor = new RadDateTimePicker();

            editor.MinWidth = 100;
            // Date-only input.
            editor.InputMode = InputMode.DatePicker;
            editor.IsTooltipEnabled = false;

            var bindingToSelectedValue = new Binding("Value")
            {
                Mode = BindingMode.TwoWay,
                FallbackValue = null,
                Converter = new DateTimeFilterEditorConverter()
            };

            editor.SetBinding(RadDateTimePicker.SelectedValueProperty, bindingToSelectedValue);

            return editor;
        }

        private class DateTimeFilterEditorConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // UnsetValue shows as no selected date; ConvertBack maps a cleared date back to
                // UnsetValue.
                if (value == OperatorValueFilterDescriptorBase.UnsetValue)
                {
                    return null;
                }

                return value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value == null)
                {
                    return OperatorValueFilterDescriptorBase.UnsetValue;
                }

                return value;
            }
        }

        private static FrameworkElement CreateTimeSpanEditor()
        {
            var editor = new TextBox();

            editor.MinWidth = 100;

            // Text is parsed into a TimeSpan on the way back; ValidatesOnExceptions turns an
            // exception thrown while writing the source into a validation error.
            var bindingToText = new Binding("Value")
            {
                ValidatesOnExceptions = true,
                Mode = BindingMode.TwoWay,
                FallbackValue = null,
                Converter = new TimeSpanEditorConverter()
            };

            editor.SetBinding(TextBox.TextProperty, bindingToText);
            TextBoxBehavior.SetUpdateTextOnEnter(editor, true);
            TextBoxBehavior.SetSelectAllOnGotFocus(editor, true);

            return editor;
        }

        private class TimeSpanEditorConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value == OperatorValueFilterDescriptorBase.UnsetValue)
                {
                    return string.Empty;
                }

                if (value != null)
                {
                    return value.ToString();
                }

                return null;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Empty or non-string input means no value.
                if (string.IsNullOrEmpty(value as string))
                {
                    return OperatorValueFilterDescriptorBase.UnsetValue;
                }

                TimeSpan ts;
                // Example: "1:30:00" yields one hour thirty minutes, while "abc" fails to parse
                // and is returned unchanged as a string.
                if (TimeSpan.TryParse(value as string, out ts))
                {
                    return ts;
                }

                return value;
            }
        }

        private static FrameworkElement CreateBooleanEditor(Type propertyType)
        {
            var editor = new CheckBox();

            editor.VerticalAlignment = VerticalAlignment.Center;
            editor.HorizontalAlignment = HorizontalAlignment.Center;
            // Only bool? allows the indeterminate state.
            editor.IsThreeState = (propertyType == typeof(bool?));

            var bindingToIsChecked = new Binding("Value")
            {
                Mode = BindingMode.TwoWay,
                FallbackValue = false,
                Converter = new BooleanFilterEditorConverter()
            };

            editor.SetBinding(CheckBox.IsCheckedProperty, bindingToIsChecked);

            return editor;
        }

        private class BooleanFilterEditorConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value == OperatorValueFilterDescriptorBase.UnsetValue)
                {
                    return false;  // Boolean editor converter displays a value of null as disabled no matter what is the IsThreeState mode.
                }

                return value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // A null from a three-state box goes back to the source unchanged.
                return value;
            }
        }

        private static FrameworkElement CreateEnumEditor(Type propertyType)
        {
            var editor = new RadComboBox();

            editor.MinWidth = 100;

            // Items from EnumDataSource are read through their Value and DisplayName members, so
            // SelectedValue carries the item's Value.
            editor.SelectedValuePath = "Value";
            editor.DisplayMemberPath = "DisplayName";
            editor.ItemsSource = EnumDataSource.FromType(propertyType);

            // No converter, so Value is bound to SelectedValue as it is.
            var bindingToSelectedValue = new Binding("Value") { Mode = BindingMode.TwoWay, FallbackValue = null };
            editor.SetBinding(RadComboBox.SelectedValueProperty, bindingToSelectedValue);

            return editor;
        }

        /// <summary>
        /// Fallback for all other types, such as numbers.
        /// </summary>
        private static FrameworkElement CreateDefaultEditor()
        {
            var editor = new TextBox();

            editor.MinWidth = 100;

            // Same converter as the string editor: typed text goes back as a string, not parsed,
            // so typing "42" for an int property writes the string "42" to Value.
            var bindingToText = new Binding("Value")
            {
                ValidatesOnExceptions = true,
                Mode = BindingMode.TwoWay,
                FallbackValue = null,
                Converter = new StringFilterEditorConverter()
            };

            editor.SetBinding(TextBox.TextProperty, bindingToText);
            TextBoxBehavior.SetUpdateTextOnEnter(editor, true);
            TextBoxBehavior.SetSelectAllOnGotFocus(editor, true);

            return editor;
        }

        private class StringFilterEditorConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Null and UnsetValue both show as empty text, so ConvertBack returns UnsetValue
                // for either once the text stays empty.
                if ((value == OperatorValueFilterDescriptorBase.UnsetValue || value == null))
                {
                    return string.Empty;
                }

                return value.ToString();
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Whitespace such as "  " is not empty and is passed back as text.
                if (string.IsNullOrEmpty(value as string))
                {
                    return OperatorValueFilterDescriptorBase.UnsetValue;
                }

                return value;
            }
        }

        #endregion
    }
}
