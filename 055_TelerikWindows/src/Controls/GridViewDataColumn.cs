/*
 * Builds the in-place editor for a bound grid column and picks its control from the data type: a
 * RadDatePicker for dates, a CheckBox for booleans, and a TextBox for strings and other
 * non-collection values. CreateCellEditElement first uses any editor the base supplies, then falls
 * back to CreateEditor, then applies a style or theme and turns off touch hit-testing.
 * CreateEditor takes one of two paths. For dynamic items it reads the cell's current value and
 * sets it directly; otherwise it binds an edit copy of DataMemberBinding. Each editor-building
 * step records in BindingTarget the property it writes, so the Core helper must run before any
 * value is set or bound.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Telerik.Windows.Input.Touch;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a <see cref="GridViewColumn"/> that displays the values from the <see cref="GridViewBoundColumnBase.DataMemberBinding"/> 
    /// property of the <see cref="Binding"/> object as text, date, or an interactive 
    /// <see cref="System.Windows.Controls.CheckBox"/> element. This column is used 
    /// by setting the ItemsSource property of the <see cref="RadGridView"/> control.
    /// </summary>
    /// <remarks>
    /// When you use the default constructor of the GridViewDataColumn, the DataMemberBinding
    /// is not set. This means that you need to explicitly set it, so it binds to the source correctly.
    /// </remarks>
    /// <seealso cref="GridViewBoundColumnBase"/>
    /// <seealso cref="GridViewComboBoxColumn"/>
    /// <seealso cref="GridViewCheckBoxColumn"/>
    public class GridViewDataColumn : GridViewBoundColumnBase
    {
        /// <inheritdoc />
        public override FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem)
        {
            // A non-null editor from the base class takes priority, and this column's own editor
            // is built only when the base returns null.
            FrameworkElement editor = base.CreateCellEditElement(cell, dataItem);
            if (editor == null)
            {
                editor = this.CreateEditor(dataItem);
            }

            if (editor != null)
            {
                // An explicit EditorStyle wins. Without one, the editor takes the grid's theme,
                // and only TextBox and CheckBox editors that still have no theme fall back to the
                // application or default theme.
                if (this.EditorStyle != null)
                {
                    editor.Style = this.EditorStyle;
                }
                else
                {
                    StyleManager.SetThemeFromParent(editor, cell.ParentDataControl);

                    if (StyleManager.GetTheme(editor) == null)
                    {
                        SetThemeForDefaultEditors(editor);
                    }
                }

                // Touch hit-testing is switched off on every editor this method returns, including
                // one supplied by the base.
                TouchManager.SetIsTouchHitTestVisible(editor, false);
            }

            return editor;
        }

        private static void SetThemeForDefaultEditors(FrameworkElement cellElement)
        {
            // Only TextBox and CheckBox editors are themed here, so any other editor type is left
            // with no theme.
            var isTextBox = cellElement is TextBox;
            var isCheckBox = cellElement is CheckBox;

            if (isTextBox || isCheckBox)
            {
                // Uses the application-wide theme when one is set; otherwise it looks up the
                // default entry in the standard theme table.
                var theme = StyleManager.ApplicationTheme;
                if (theme == null)
                {
                    theme = ThemeManager.StandardThemes[ThemeManager.DefaultThemeName];
                }

                StyleManager.SetTheme(cellElement, theme);
            }
        }

        private FrameworkElement CreateEditor(object dataItem)
        {
            var valueType = this.DataType;
            // Dynamic item types that are not forced to use a binding take the value path. The
            // editor is filled once with the current value instead of being bound, and the value's
            // own runtime type replaces DataType.
            if (this.ItemType != null && !this.ShouldUseBinding && this.ItemType.IsDynamic())
            {
                object value = null;
                // A failure while reading the value is swallowed and leaves value null, so the
                // cell still gets a default text box, just with no text.
                try
                {
                    if (this.MemberAccessFunc != null)
                    {
                        value = this.MemberAccessFunc(dataItem);
                    }
                    else
                    {
                        value = this.GetCellContent(dataItem);
                    }
                }
                catch (Exception)
                {
                }

                if (value != null)
                {
                    valueType = value.GetType();
                    // The runtime type is stored in DynamicType so later code can reuse it without
                    // reading the item again.
                    this.DynamicType = valueType;

                    if (valueType.IsCompatibleWith(typeof(DateTime?)))
                    {
                        return this.CreateDatePickerEditorWithValue((DateTime)value);
                    }

                    if (valueType.IsCompatibleWith(typeof(bool?)))
                    {
                        return this.CreateCheckBoxEditorWithValue((bool)value);
                    }

                    // A string is itself enumerable, so it is named explicitly to still get a text
                    // box. For example, an int 42 fails the date and bool tests and is not
                    // enumerable, so it yields a TextBox showing "42". A List value matches none
                    // of the tests and falls through to return null.
                    if (!valueType.IsCompatibleWith(typeof(System.Collections.IEnumerable)) || valueType == typeof(string))
                    {
                        return this.CreateTextBoxEditorWithValue(value);
                    }
                }
                else
                {
                    return this.CreateDefaultEditorWithValue(value);
                }
            }
            else if (this.DataMemberBinding != null && this.DataMemberBinding.Path != null)
            {
                // The binding path needs DataMemberBinding with a Path. The copy made for editing
                // carries the column's effective validation mode.
                Binding valueBinding = this.DataMemberBinding.CloneBindingForEdit(this.GetEffectiveValidationMode());
                // With no known DataType the column cannot choose by type, so it falls back to a
                // text box.
                if (valueType == null)
                {
                    return this.CreateDefaultEditorWithBinding(valueBinding);
                }

                if (valueType.IsCompatibleWith(typeof(DateTime?)))
                {
                    return this.CreateDatePickerEditorWithBinding(valueBinding);
                }

                if (valueType.IsCompatibleWith(typeof(bool?)))
                {
                    return this.CreateCheckBoxEditorWithBinding(valueBinding);
                }

                if (!valueType.IsCompatibleWith(typeof(System.Collections.IEnumerable)) || valueType == typeof(string))
                {
                    return this.CreateTextBoxEditorWithBinding(valueBinding);
                }
            }

            // Reached for collection-typed values, or when there is neither a dynamic item nor a
            // usable DataMemberBinding. A null result leaves the cell without an editor from this
            // column.
            return null;
        }

        private FrameworkElement CreateDefaultEditorWithBinding(Binding valueBinding)
        {
            return this.CreateTextBoxEditorWithBinding(valueBinding);
        }

        private FrameworkElement CreateDefaultEditorWithValue(object value)
        {
            return this.CreateTextBoxEditorWithValue(value);
        }

        private FrameworkElement CreateDatePickerEditorCore()
        {
            var uiElement = new RadDatePicker();
            uiElement.IsTooltipEnabled = false;
            uiElement.SelectionOnFocus = Controls.SelectionOnFocus.Default;

            // BindingTarget is shared column state. The With* methods below write to whatever
            // property the Core step stored here, so the date picker's SelectedValue receives the
            // value.
            this.BindingTarget = RadDatePicker.SelectedValueProperty;

            return uiElement;
        }

        private FrameworkElement CreateDatePickerEditorWithBinding(Binding valueBinding)
        {
            var uiElement = CreateDatePickerEditorCore();
            if (valueBinding != null)
            {
                uiElement.SetBinding(this.BindingTarget, valueBinding);
            }

            return uiElement;
        }

        private FrameworkElement CreateDatePickerEditorWithValue(object value)
        {
            var uiElement = this.CreateDatePickerEditorCore();

            if (value != null)
            {
                // The dynamic path only calls this for values whose type matched the DateTime
                // test, and the value is unboxed to DateTime before it is stored.
                uiElement.SetValue(this.BindingTarget, (DateTime)value);
            }

            return uiElement;
        }

        private FrameworkElement CreateTextBoxEditorCore()
        {
            var uiElement = new TextBox();

            this.BindingTarget = TextBox.TextProperty;
            uiElement.TextAlignment = this.TextAlignment;
            // Triple-clicking the box selects all of its text.
            TextBoxBehavior.SetSelectAllOnTripleClick(uiElement, true);

            return uiElement;
        }

        private FrameworkElement CreateTextBoxEditorWithBinding(Binding valueBinding)
        {
            var uiElement = this.CreateTextBoxEditorCore();

            if (valueBinding != null)
            {
                // The converter is chosen in order: a converter already on the binding is kept,
                // then the property's TypeConverter is wrapped, and GridViewValueConverter is used
                // only when neither exists.
                if (valueBinding.Converter == null)
                {
                    var converter = this.GetPropertyDescriptorConverter();
                    if (converter != null)
                    {
                        valueBinding.Converter = new TypeConverterWrapper(converter);
                    }
                }

                if (valueBinding.Converter == null)
                {
                    valueBinding.Converter = new GridViewValueConverter();
                }

                uiElement.SetBinding(this.BindingTarget, valueBinding);
            }

            return uiElement;
        }

        private FrameworkElement CreateTextBoxEditorWithValue(object value)
        {
            var uiElement = this.CreateTextBoxEditorCore();

            if (value != null)
            {
                // Without a binding the box holds the value's ToString() text, so edits produce a
                // string.
                uiElement.SetValue(this.BindingTarget, value.ToString());
            }

            return uiElement;
        }

        private FrameworkElement CreateCheckBoxEditorCore()
        {
            var uiElement = new CheckBox();
            // This column is a GridViewDataColumn, so the second branch of ApplyCheckBoxMargin
            // sets the margin.
            ApplyCheckBoxMargin(uiElement, this);
            this.BindingTarget = ToggleButton.IsCheckedProperty;

            return uiElement;
        }

        /// <summary>
        /// Sets the check box's left and top margin from the active theme, with right margin 3 and
        /// bottom 0. The theme comes from the grid, or from the application when the grid has none.
        /// Nothing changes if the grid or check box is null.
        /// </summary>
        internal static void ApplyCheckBoxMargin(CheckBox checkBox, GridViewBoundColumnBase column)
        {
            var gridView = column.DataControl;
            Theme theme = StyleManager.GetTheme(gridView) ?? StyleManager.ApplicationTheme;

            if (gridView != null && checkBox != null && column is GridViewCheckBoxColumn)
            {
                // When StyleManager is enabled, the margin follows the theme object's type. For
                // example, a Windows8Theme gives a GridViewCheckBoxColumn a left margin of 1.
                if (StyleManager.IsEnabled)
                {
                    if (theme is Windows8TouchTheme)
                    {
                        checkBox.Margin = new Thickness(9, 0, 3, 0);
                    }
                    else if (theme is Windows8Theme)
                    {
                        checkBox.Margin = new Thickness(1, 0, 3, 0);
                    }
                    else if (theme is Expression_DarkTheme)
                    {
                        checkBox.Margin = new Thickness(2, 1, 3, 0);
                    }
                    else
                    {
                        checkBox.Margin = new Thickness(3, 0, 3, 0);
                    }
                }

                // When StyleManager is disabled, the grid's Tag string names the theme. If Tag is
                // null, no margin is set and the check box keeps whatever margin it had.
                if (!StyleManager.IsEnabled && gridView.Tag != null)
                {
                    if (gridView.Tag.Equals("Windows8Touch"))
                    {
                        checkBox.Margin = new Thickness(9, 0, 3, 0);
                    }
                    else if (gridView.Tag.Equals("Windows8"))
                    {
                        checkBox.Margin = new Thickness(1, 0, 3, 0);
                    }
                    else if (gridView.Tag.Equals("ExpressionDark"))
                    {
                        checkBox.Margin = new Thickness(2, 1, 3, 0);
                    }
                    else if (gridView.Tag.Equals("Office2013"))
                    {
                        checkBox.Margin = new Thickness(4, 0, 3, 0);
                    }
                    else if (gridView.Tag.Equals("VisualStudio2013"))
                    {
                        checkBox.Margin = new Thickness(3, 0, 3, 0);
                    }
                    else
                    {
                        checkBox.Margin = new Thickness(3, 0, 3, 0);
                    }
                }
            }

            // This block runs after the one above. If a column passes both type tests, the margin
            // set here is the one that stays.
            if (gridView != null && checkBox != null && column is GridViewDataColumn)
            {
                if (StyleManager.IsEnabled)
                {
                    if (theme is Windows8TouchTheme)
                    {
                        checkBox.Margin = new Thickness(3, 0, 3, 0);
                    }
                    else if (theme is Windows8Theme)
                    {
                        // For example, a data column under Windows8Theme gets Thickness(2, 0, 3,
                        // 0), one unit further left than the check-box column case.
                        checkBox.Margin = new Thickness(2, 0, 3, 0);
                    }
                    else if (theme is Expression_DarkTheme)
                    {
                        checkBox.Margin = new Thickness(4, 1, 3, 0);
                    }
                    else
                    {
                        checkBox.Margin = new Thickness(4, 0, 3, 0);
                    }
                }

                if (!StyleManager.IsEnabled && gridView.Tag != null)
                {
                    if (gridView.Tag.Equals("Windows8Touch"))
                    {
                        checkBox.Margin = new Thickness(3, 0, 3, 0);
                    }
                    else if (gridView.Tag.Equals("Windows8"))
                    {
                        checkBox.Margin = new Thickness(2, 0, 3, 0);
                    }
                    else if (gridView.Tag.Equals("ExpressionDark"))
                    {
                        checkBox.Margin = new Thickness(4, 1, 3, 0);
                    }
                    else if (gridView.Tag.Equals("Office2013"))
                    {
                        checkBox.Margin = new Thickness(5, 0, 3, 0);
                    }
                    else if (gridView.Tag.Equals("VisualStudio2013"))
                    {
                        checkBox.Margin = new Thickness(4, 0, 3, 0);
                    }
                    else
                    {
                        checkBox.Margin = new Thickness(4, 0, 3, 0);
                    }
                }
            }
        }

        private FrameworkElement CreateCheckBoxEditorWithBinding(Binding valueBinding)
        {
            var uiElement = this.CreateCheckBoxEditorCore();

            if (valueBinding != null)
            {
                uiElement.SetBinding(this.BindingTarget, valueBinding);
            }

            return uiElement;
        }

        private FrameworkElement CreateCheckBoxEditorWithValue(object value)
        {
            var uiElement = this.CreateCheckBoxEditorCore();

            if (value != null)
            {
                // The dynamic path only calls this for values that matched the bool test, and the
                // value is unboxed to bool before it is stored in IsChecked.
                uiElement.SetValue(this.BindingTarget, (bool)value);
            }

            return uiElement;
        }

        /// <inheritdoc />
        public override object GetNewValueFromEditor(object editor)
        {
            // Only date-time pickers are touched. Any other editor goes straight to the base.
            RadDateTimePicker picker = editor as RadDateTimePicker;
            if (picker != null)
            {
                // Copies the text currently shown in the picker into DateTimeText before the base
                // reads the value, so the value taken matches what the user typed.
                picker.DateTimeText = picker.CurrentDateTimeText;
            }

            return base.GetNewValueFromEditor(editor);
        }
    }
}
