/*
 * Builds the editor control that a grid column's field filter shows, choosing it by the column's
 * value type and binding it two-way to the data context's "Value" property (and, for strings,
 * "IsCaseSensitive"). The nested converters map OperatorValueFilterDescriptorBase.UnsetValue, the
 * "no value entered" marker, to the control's empty state (empty text, no date, false or null) and
 * map empty input back to that marker. FilteringControl.SetTheme calls IsCoreFrameworkElement to
 * decide whether an editor needs the default theme when it cannot take one from its parent.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls.Filtering.Editors;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
	public static class FilterEditorFactory
    {
        /// <summary>
        /// Returns false for null or non-FrameworkElement input, because the "as" cast yields null;
        /// otherwise it compares the assembly's simple name, which is the part of FullName before
        /// the first comma.
        /// </summary>
        internal static bool IsCoreFrameworkElement(object element)
        {
            FrameworkElement frameworkElement = element as FrameworkElement;
            if (frameworkElement != null)
            {
                string assemblyName = frameworkElement.GetType().Assembly.FullName.Split(',')[0];
                return assemblyName == "PresentationFramework";
            }

            return false;
        }

        /// <summary>
        /// Branches are tested in order on the type with any Nullable wrapper removed, so int? and
        /// int both reach the default editor. The Boolean and enum editors receive the original
        /// type so they can still tell nullable from non-nullable.
        /// </summary>
        public static FrameworkElement CreateEditor(Type type)
        {
            FrameworkElement editor;

            Type nonnullableType = type.GetNonNullableType();
            if (nonnullableType == typeof(System.String))
            {
                editor = CreateStringEditor();
            }
            else if (nonnullableType == typeof(System.DateTime))
            {
                editor = CreateDateTimeEditor();
            }
            else if (nonnullableType == typeof(TimeSpan))
            {
                editor = CreateTimeSpanEditor();
            }
            else if (nonnullableType == typeof(Boolean))
            {
                editor = CreateBooleanEditor(type);
            }
            else if (nonnullableType.IsEnum)
            {
                editor = CreateEnumEditor(type);
            }
            else
            {
                editor = CreateDefaultEditor();
            }

            return editor;
        }

        /// <summary>
        /// An unset or null Value shows as empty text, and clearing the text writes UnsetValue back
        /// instead of an empty string.
        /// </summary>
        public static FrameworkElement CreateStringEditor()
        {
            StringFilterEditor editor = new StringFilterEditor();

            Binding textBinding = new Binding("Value");
            textBinding.Mode = BindingMode.TwoWay;
            textBinding.FallbackValue = string.Empty;
            textBinding.Converter = new StringFilterEditorConverter();
            editor.SetBinding(StringFilterEditor.TextProperty, textBinding);

            Binding canBeCaseSensitiveBinding = new Binding("IsCaseSensitive");
            canBeCaseSensitiveBinding.Mode = BindingMode.TwoWay;
            canBeCaseSensitiveBinding.FallbackValue = false;
            editor.SetBinding(StringFilterEditor.IsCaseSensitiveProperty, canBeCaseSensitiveBinding);

            return editor;
        }
        /// <summary>
        /// Takes the same two bindings as CreateStringEditor; CreateEditor never chooses it, so
        /// callers must request it directly.
        /// </summary>
        public static FrameworkElement CreateAutoCompleteStringEditor()
        {
            AutoCompleteStringFilterEditor editor = new AutoCompleteStringFilterEditor();

            Binding textBinding = new Binding("Value");
            textBinding.Mode = BindingMode.TwoWay;
            textBinding.FallbackValue = string.Empty;
            textBinding.Converter = new StringFilterEditorConverter();
            editor.SetBinding(StringFilterEditor.TextProperty, textBinding);

            Binding canBeCaseSensitiveBinding = new Binding("IsCaseSensitive");
            canBeCaseSensitiveBinding.Mode = BindingMode.TwoWay;
            canBeCaseSensitiveBinding.FallbackValue = false;
            editor.SetBinding(StringFilterEditor.IsCaseSensitiveProperty, canBeCaseSensitiveBinding);

            return editor;
        }

        public static FrameworkElement CreateDateTimeEditor()
        {
            RadDateTimePicker editor = new RadDateTimePicker();
            // DatePicker mode limits the input to a date with no time part.
            editor.InputMode = InputMode.DatePicker;
            editor.IsTooltipEnabled = false;

            Binding selectedValueBinding = new Binding("Value");
            selectedValueBinding.Mode = BindingMode.TwoWay;
            selectedValueBinding.FallbackValue = null;
            selectedValueBinding.Converter = new DateTimeFilterEditorConverter();
            editor.SetBinding(RadDateTimePicker.SelectedValueProperty, selectedValueBinding);

            return editor;
        }

        public static FrameworkElement CreateTimeSpanEditor()
        {
            TextBox box = new TextBox();

            Binding textBinding = new Binding("Value");
            // With ValidatesOnExceptions, an exception raised while pushing text back to Value
            // shows as a validation error on the box instead of escaping.
            textBinding.ValidatesOnExceptions = true;
            textBinding.Mode = BindingMode.TwoWay;
            textBinding.FallbackValue = null;
            textBinding.Converter = new TimeSpanEditorConverter();
            box.SetBinding(TextBox.TextProperty, textBinding);

            // Text is committed when Enter is pressed, and all text is selected on focus so the
            // next typing replaces it.
            TextBoxBehavior.SetUpdateTextOnEnter(box, true);
            TextBoxBehavior.SetSelectAllOnGotFocus(box, true);

            return box;
        }

        public static FrameworkElement CreateBooleanEditor(Type type)
        {
            CheckBox editor = new CheckBox();
            // Only bool? gets a third, indeterminate state; for typeof(bool) the box toggles
            // between checked and unchecked.
            editor.IsThreeState = type == typeof(bool?);

            Binding checkedBinding = new Binding("Value");
            checkedBinding.Mode = BindingMode.TwoWay;
            checkedBinding.FallbackValue = false;
            checkedBinding.Converter = new BooleanFilterEditorConverter();
            editor.SetBinding(CheckBox.IsCheckedProperty, checkedBinding);

            return editor;
        }

        public static FrameworkElement CreateEnumEditor(Type type)
        {
            RadComboBox picker = new RadComboBox();
            picker.SelectedValuePath = "Value";
            picker.DisplayMemberPath = "DisplayName";

            List<EnumMemberViewModel> items = new List<EnumMemberViewModel>();
            // The first item holds UnsetValue with an empty display name, so an unset filter value
            // selects a blank entry.
            items.Add(new EnumMemberViewModel(OperatorValueFilterDescriptorBase.UnsetValue, "Unset", string.Empty));
            // A nullable enum also gets an explicit "null" item, which lets the user filter for
            // null as distinct from unset.
            if (type.IsNullableType())
            {
                items.Add(new EnumMemberViewModel(null, "null", "null"));
            }
            items.AddRange(EnumDataSource.FromType(type.GetNonNullableType()));
            picker.ItemsSource = items;

            // There is no converter, so SelectedValue is matched directly against each item's
            // Value; a Value outside the list leaves nothing selected.
            Binding selectedValueBinding = new Binding("Value");
            selectedValueBinding.Mode = BindingMode.TwoWay;
            picker.SetBinding(RadComboBox.SelectedValueProperty, selectedValueBinding);

            return picker;
        }

        public static FrameworkElement CreateDefaultEditor()
        {
            TextBox box = new TextBox();

            Binding textBinding = new Binding("Value");
            textBinding.ValidatesOnExceptions = true;
            textBinding.Mode = BindingMode.TwoWay;
            textBinding.FallbackValue = null;
            // The string converter does no parsing, so any non-empty text goes back to Value as a
            // string and type conversion is left to the binding.
            textBinding.Converter = new StringFilterEditorConverter();
            box.SetBinding(TextBox.TextProperty, textBinding);

            TextBoxBehavior.SetUpdateTextOnEnter(box, true);
            TextBoxBehavior.SetSelectAllOnGotFocus(box, true);

            return box;
        }

        private class DateTimeFilterEditorConverter : IValueConverter
        {
            #region IValueConverter Members

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Unset shows as no selected date; ConvertBack turns a cleared picker (null) back
                // into UnsetValue, so the two directions round-trip.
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
            #endregion
        }

        private class StringFilterEditorConverter : IValueConverter
        {
            #region IValueConverter Members

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The comparison is by reference against the single UnsetValue object.
                if (value == OperatorValueFilterDescriptorBase.UnsetValue || value == null)
                {
                    return string.Empty;
                }
                return value.ToString();
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Non-string input becomes null through the "as" cast and is treated like empty
                // text, returning UnsetValue.
                if (string.IsNullOrEmpty(value as string))
                {
                    return OperatorValueFilterDescriptorBase.UnsetValue;
                }

                return value;
            }
            #endregion
        }

        private class BooleanFilterEditorConverter : IValueConverter
        {
            #region IValueConverter Members

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value == OperatorValueFilterDescriptorBase.UnsetValue)
                {
                    // UnsetValue becomes false for a bool target and null for a bool? target; for
                    // any other target type the marker passes through unchanged.
                    if (targetType == typeof(bool))
                    {
                        return false;
                    }
                    else if (targetType == typeof(bool?))
                    {
                        return null;
                    }
                }

                return value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // Values pass back unchanged, so once the box is toggled Value holds true, false
                // or null and never returns to UnsetValue from this editor.
                return value;
            }
            #endregion
        }

        private class TimeSpanEditorConverter : IValueConverter
        {
            #region IValueConverter Members

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value == OperatorValueFilterDescriptorBase.UnsetValue || value == null)
                {
                    return string.Empty;
                }
                // Both the unset marker and null are turned into an empty string.
                return value.ToString();
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (string.IsNullOrEmpty(value as string))
                {
                    return OperatorValueFilterDescriptorBase.UnsetValue;
                }

                TimeSpan newValue;
                // Text such as "1:30:00" is parsed to a TimeSpan of 1 hour 30 minutes; text that
                // does not parse is returned as the original string for the binding to handle.
                if (TimeSpan.TryParse(value as string, out newValue))
                {
                    return newValue;
                }

                return value;
            }
            #endregion
        }
    }
}
