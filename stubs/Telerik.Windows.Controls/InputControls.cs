// Stand-in for the control core's input controls (Telerik.Windows.Controls): buttons, combo box, watermark text
// box, date/time pickers, masked inputs and the filter text editors, built on the WPF controls.
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    /// <summary>A button.</summary>
    public class RadButton : Button
    {
    }

    /// <summary>A toggle button.</summary>
    public class RadToggleButton : ToggleButton
    {
    }

    /// <summary>A button that opens a popup with its drop-down content.</summary>
    [TemplatePart(Name = "PART_DropDownPopup", Type = typeof(Popup))]
    public class RadDropDownButton : RadButton
    {
        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register("DropDownContent", typeof(object), typeof(RadDropDownButton));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen", typeof(bool), typeof(RadDropDownButton), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsOpenChanged));

        public static readonly DependencyProperty DropDownWidthProperty = DependencyProperty.Register("DropDownWidth", typeof(double), typeof(RadDropDownButton), new PropertyMetadata(double.NaN));

        public static readonly DependencyProperty DropDownHeightProperty = DependencyProperty.Register("DropDownHeight", typeof(double), typeof(RadDropDownButton), new PropertyMetadata(double.NaN));

        static RadDropDownButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadDropDownButton), new FrameworkPropertyMetadata(typeof(RadDropDownButton)));
        }

        public event RoutedEventHandler DropDownOpening;

        public event RoutedEventHandler DropDownOpened;

        public event RoutedEventHandler DropDownClosed;

        public object DropDownContent
        {
            get { return this.GetValue(DropDownContentProperty); }
            set { this.SetValue(DropDownContentProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)this.GetValue(IsOpenProperty); }
            set { this.SetValue(IsOpenProperty, value); }
        }

        public double DropDownWidth
        {
            get { return (double)this.GetValue(DropDownWidthProperty); }
            set { this.SetValue(DropDownWidthProperty, value); }
        }

        public double DropDownHeight
        {
            get { return (double)this.GetValue(DropDownHeightProperty); }
            set { this.SetValue(DropDownHeightProperty, value); }
        }

        /// <summary>Gets the popup of the template.</summary>
        public Popup DropDownPopup { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.DropDownPopup = this.GetTemplateChild("PART_DropDownPopup") as Popup;
        }

        protected override void OnClick()
        {
            base.OnClick();
            this.IsOpen = !this.IsOpen;
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (RadDropDownButton)d;
            var handler = (bool)e.NewValue ? button.DropDownOpening : button.DropDownClosed;
            if (handler != null)
            {
                handler(button, new RoutedEventArgs());
            }

            if ((bool)e.NewValue && button.DropDownOpened != null)
            {
                button.DropDownOpened(button, new RoutedEventArgs());
            }
        }
    }

    /// <summary>When the text of an editable combo box is selected.</summary>
    [Flags]
    public enum SelectAllTextEvents
    {
        None = 0,
        Focused = 1,
        Clicked = 2,
        Loaded = 4,
        All = Focused | Clicked | Loaded,
    }

    /// <summary>A combo box whose text can be selected on focus, click or load.</summary>
    public class RadComboBox : ComboBox
    {
        public RadComboBox()
        {
            this.Loaded += (s, e) => this.SelectText(SelectAllTextEvents.Loaded);
        }

        public SelectAllTextEvents SelectAllTextEvent { get; set; }

        /// <summary>Types the text into the editable box, as if the user had typed it.</summary>
        public void AddTextInputString(object text)
        {
            if (text == null)
            {
                return;
            }

            var box = this.EditableTextBox;
            if (box != null)
            {
                box.SelectedText = text.ToString();
                box.CaretIndex = box.SelectionStart + box.SelectionLength;
            }
            else
            {
                this.Text = (this.Text ?? string.Empty) + text;
            }
        }

        /// <summary>Shows the text of the selected item again (after the item changed).</summary>
        public void SelectedItemUpdated()
        {
            var item = this.SelectedItem;
            if (item != null && this.IsEditable)
            {
                this.Text = string.IsNullOrEmpty(this.DisplayMemberPath) ? item.ToString() : Convert.ToString(Telerik.Windows.Data.ObjectDataBinder.GetValue(item, this.DisplayMemberPath), CultureInfo.CurrentCulture);
            }
        }

        private TextBox EditableTextBox
        {
            get { return this.GetTemplateChild("PART_EditableTextBox") as TextBox; }
        }

        protected override void OnGotKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnGotKeyboardFocus(e);
            this.SelectText(SelectAllTextEvents.Focused);
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            this.SelectText(SelectAllTextEvents.Clicked);
        }

        private void SelectText(SelectAllTextEvents trigger)
        {
            var box = this.EditableTextBox;
            if ((this.SelectAllTextEvent & trigger) == trigger && box != null)
            {
                box.SelectAll();
            }
        }
    }

    /// <summary>A text box that shows a hint while it is empty.</summary>
    public class RadWatermarkTextBox : TextBox
    {
        public static readonly DependencyProperty WatermarkContentProperty = DependencyProperty.Register("WatermarkContent", typeof(object), typeof(RadWatermarkTextBox));

        static RadWatermarkTextBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadWatermarkTextBox), new FrameworkPropertyMetadata(typeof(RadWatermarkTextBox)));
        }

        public object WatermarkContent
        {
            get { return this.GetValue(WatermarkContentProperty); }
            set { this.SetValue(WatermarkContentProperty, value); }
        }
    }

    /// <summary>What a picker lets the user choose.</summary>
    public enum InputMode
    {
        DatePicker,
        TimePicker,
        DateTimePicker,
    }

    /// <summary>What is selected when a picker gets the focus.</summary>
    public enum SelectionOnFocus
    {
        Default,
        SelectAll,
        CaretToBeginning,
        CaretToEnd,
    }

    /// <summary>A date and time picker: the typed text is parsed into the selected value.</summary>
    public class RadDateTimePicker : DatePicker
    {
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register(
            "SelectedValue", typeof(DateTime?), typeof(RadDateTimePicker), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedValueChanged));

        public static readonly DependencyProperty DateTimeTextProperty = DependencyProperty.Register(
            "DateTimeText", typeof(string), typeof(RadDateTimePicker), new PropertyMetadata(null, OnDateTimeTextChanged));

        public RadDateTimePicker()
        {
            this.InputMode = InputMode.DateTimePicker;
            this.SelectedDateChanged += (s, e) => this.SelectedValue = this.SelectedDate;
        }

        public DateTime? SelectedValue
        {
            get { return (DateTime?)this.GetValue(SelectedValueProperty); }
            set { this.SetValue(SelectedValueProperty, value); }
        }

        /// <summary>Gets or sets the text that was last parsed into the value.</summary>
        public string DateTimeText
        {
            get { return (string)this.GetValue(DateTimeTextProperty); }
            set { this.SetValue(DateTimeTextProperty, value); }
        }

        /// <summary>Gets the text the user has typed so far.</summary>
        public string CurrentDateTimeText
        {
            get { return this.Text; }
        }

        /// <summary>
        /// This stub only stores the mode and always shows WPF's date-only DatePicker, so
        /// TimePicker and DateTimePicker give no way to pick a time, unlike the library's picker.
        /// </summary>
        public InputMode InputMode { get; set; }

        public bool IsTooltipEnabled { get; set; }

        /// <summary>
        /// This stub only stores this setting and applies no selection when the picker gets focus,
        /// unlike the library, which selects or places the caret as set.
        /// </summary>
        public SelectionOnFocus SelectionOnFocus { get; set; }

        private static void OnSelectedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (RadDateTimePicker)d;
            var value = (DateTime?)e.NewValue;
            if (picker.SelectedDate != value)
            {
                picker.SelectedDate = value;
            }
        }

        private static void OnDateTimeTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DateTime value;
            var text = e.NewValue as string;
            var picker = (RadDateTimePicker)d;
            if (string.IsNullOrWhiteSpace(text))
            {
                picker.SelectedValue = null;
            }
            else if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out value))
            {
                picker.SelectedValue = value;
            }
        }
    }

    /// <summary>A date picker.</summary>
    public class RadDatePicker : RadDateTimePicker
    {
        public RadDatePicker()
        {
            this.InputMode = InputMode.DatePicker;
        }
    }

    /// <summary>Selects a text box's text on focus, triple click, and commits it on Enter.</summary>
    public static class TextBoxBehavior
    {
        public static readonly DependencyProperty SelectAllOnGotFocusProperty = DependencyProperty.RegisterAttached(
            "SelectAllOnGotFocus", typeof(bool), typeof(TextBoxBehavior), new PropertyMetadata(false, OnChanged));

        public static readonly DependencyProperty SelectAllOnTripleClickProperty = DependencyProperty.RegisterAttached(
            "SelectAllOnTripleClick", typeof(bool), typeof(TextBoxBehavior), new PropertyMetadata(false, OnChanged));

        public static readonly DependencyProperty UpdateTextOnEnterProperty = DependencyProperty.RegisterAttached(
            "UpdateTextOnEnter", typeof(bool), typeof(TextBoxBehavior), new PropertyMetadata(false, OnChanged));

        public static void SetSelectAllOnGotFocus(DependencyObject element, bool value)
        {
            element.SetValue(SelectAllOnGotFocusProperty, value);
        }

        public static void SetSelectAllOnTripleClick(DependencyObject element, bool value)
        {
            element.SetValue(SelectAllOnTripleClickProperty, value);
        }

        public static void SetUpdateTextOnEnter(DependencyObject element, bool value)
        {
            element.SetValue(UpdateTextOnEnterProperty, value);
        }

        private static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = d as TextBox;
            if (box == null)
            {
                return;
            }

            box.GotKeyboardFocus -= OnGotFocus;
            box.PreviewMouseLeftButtonDown -= OnMouseDown;
            box.KeyDown -= OnKeyDown;
            box.GotKeyboardFocus += OnGotFocus;
            box.PreviewMouseLeftButtonDown += OnMouseDown;
            box.KeyDown += OnKeyDown;
        }

        private static void OnGotFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            var box = (TextBox)sender;
            if ((bool)box.GetValue(SelectAllOnGotFocusProperty))
            {
                box.SelectAll();
            }
        }

        private static void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            var box = (TextBox)sender;
            if (e.ClickCount == 3 && (bool)box.GetValue(SelectAllOnTripleClickProperty))
            {
                box.SelectAll();
                e.Handled = true;
            }
        }

        private static void OnKeyDown(object sender, KeyEventArgs e)
        {
            var box = (TextBox)sender;
            if (e.Key == Key.Enter && (bool)box.GetValue(UpdateTextOnEnterProperty))
            {
                var binding = box.GetBindingExpression(TextBox.TextProperty);
                if (binding != null)
                {
                    binding.UpdateSource();
                }
            }
        }
    }
}

namespace Telerik.Windows.Controls.MaskedInput
{
    /// <summary>The kind of value a masked input edits.</summary>
    public enum MaskType
    {
        None,
        Standard,
        Numeric,
        DateTime,
        Currency,
        Text,
        DefaultMaskType,
        DateTimeMask = DateTime,
    }

    /// <summary>How the caret moves between the sections of a mask.</summary>
    public enum SectionsNavigationMode
    {
        Cycle,
        OnlyInSameSection,
        BeginEnd,
        None,
    }

    /// <summary>When the value of a masked input is updated from its text.</summary>
    public enum UpdateValueEvent
    {
        PropertyChanged,
        LostFocus,
        None,
    }
}

namespace Telerik.Windows.Controls
{
    using Telerik.Windows.Controls.MaskedInput;

    /// <summary>A text box whose text is the formatted value; typing updates the value when it parses.</summary>
    public abstract class RadMaskedInputBase : TextBox
    {
        /// <summary>
        /// Mask is used here only as a .NET format string when the value is shown, so any text can
        /// be typed and is just parsed; the library's masked inputs keep typed text to the mask.
        /// </summary>
        public static readonly DependencyProperty MaskProperty = DependencyProperty.Register("Mask", typeof(string), typeof(RadMaskedInputBase), new PropertyMetadata(string.Empty, OnFormatChanged));

        /// <summary>
        /// This stub only stores this flag and never shows or handles a clear button, unlike the
        /// library, which shows a button that clears the value.
        /// </summary>
        public static readonly DependencyProperty IsClearButtonVisibleProperty = DependencyProperty.Register("IsClearButtonVisible", typeof(bool), typeof(RadMaskedInputBase), new PropertyMetadata(true));

        /// <summary>
        /// This stub only stores this mode, and the caret never moves between mask sections, unlike
        /// the library, which uses the mode for caret navigation between sections.
        /// </summary>
        public static readonly DependencyProperty SectionsNavigationModeProperty = DependencyProperty.Register(
            "SectionsNavigationMode", typeof(SectionsNavigationMode), typeof(RadMaskedInputBase), new PropertyMetadata(SectionsNavigationMode.Cycle));

        public string Mask
        {
            get { return (string)this.GetValue(MaskProperty); }
            set { this.SetValue(MaskProperty, value); }
        }

        public bool IsClearButtonVisible
        {
            get { return (bool)this.GetValue(IsClearButtonVisibleProperty); }
            set { this.SetValue(IsClearButtonVisibleProperty, value); }
        }

        public SectionsNavigationMode SectionsNavigationMode
        {
            get { return (SectionsNavigationMode)this.GetValue(SectionsNavigationModeProperty); }
            set { this.SetValue(SectionsNavigationModeProperty, value); }
        }

        public UpdateValueEvent UpdateValueEvent { get; set; }

        /// <summary>The value parsed from the text; false when the text does not parse.</summary>
        protected abstract bool TryParse(string text, out object value);

        /// <summary>The text of the value in the mask's format.</summary>
        protected abstract string Format(object value);

        /// <summary>Shows the value as text.</summary>
        protected void ShowValue(object value)
        {
            var text = this.Format(value);
            if (this.Text != text)
            {
                this.Text = text;
            }
        }

        /// <summary>Sets the value from the text.</summary>
        protected abstract void CommitText();

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (this.UpdateValueEvent == UpdateValueEvent.PropertyChanged)
            {
                this.CommitText();
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            this.CommitText();
        }

        private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadMaskedInputBase)d).CommitText();
        }
    }

    /// <summary>A masked input of a typed value.</summary>
    public abstract class RadMaskedInputBase<T> : RadMaskedInputBase
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(T), typeof(RadMaskedInputBase<T>), new FrameworkPropertyMetadata(default(T), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        public T Value
        {
            get { return (T)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        protected override void CommitText()
        {
            object value;
            if (this.TryParse(this.Text, out value))
            {
                this.Value = (T)value;
            }
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var input = (RadMaskedInputBase<T>)d;
            if (!input.IsKeyboardFocusWithin)
            {
                input.ShowValue(e.NewValue);
            }
        }
    }

    /// <summary>A text value.</summary>
    public class RadMaskedTextInput : RadMaskedInputBase<string>
    {
        /// <summary>
        /// The mask is ignored for text input, so typed text becomes the value unchanged; the
        /// library's text input keeps the value to the characters the mask allows.
        /// </summary>
        protected override bool TryParse(string text, out object value)
        {
            value = text;
            return true;
        }

        protected override string Format(object value)
        {
            return value as string ?? string.Empty;
        }
    }

    /// <summary>A number.</summary>
    public class RadMaskedNumericInput : RadMaskedInputBase<double?>
    {
        protected override bool TryParse(string text, out object value)
        {
            double number;
            value = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }

            if (double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out number))
            {
                value = number;
                return true;
            }

            return false;
        }

        protected override string Format(object value)
        {
            return value == null ? string.Empty : ((double)value).ToString(string.IsNullOrEmpty(this.Mask) ? "G" : this.Mask, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>An amount of money.</summary>
    public class RadMaskedCurrencyInput : RadMaskedInputBase<decimal?>
    {
        protected override bool TryParse(string text, out object value)
        {
            decimal number;
            value = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }

            if (decimal.TryParse(text, NumberStyles.Currency, CultureInfo.CurrentCulture, out number))
            {
                value = number;
                return true;
            }

            return false;
        }

        protected override string Format(object value)
        {
            return value == null ? string.Empty : ((decimal)value).ToString(string.IsNullOrEmpty(this.Mask) ? "C" : this.Mask, CultureInfo.CurrentCulture);
        }
    }

    /// <summary>A date and time.</summary>
    public class RadMaskedDateTimeInput : RadMaskedInputBase<DateTime?>
    {
        protected override bool TryParse(string text, out object value)
        {
            DateTime date;
            value = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return true;
            }

            if (DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
            {
                value = date;
                return true;
            }

            return false;
        }

        protected override string Format(object value)
        {
            return value == null ? string.Empty : ((DateTime)value).ToString(string.IsNullOrEmpty(this.Mask) ? "G" : this.Mask, CultureInfo.CurrentCulture);
        }
    }
}

namespace Telerik.Windows.Controls.Filtering.Editors
{
    /// <summary>The text editor of a string filter, with a case-sensitivity switch.</summary>
    public class StringFilterEditor : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(StringFilterEditor), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty IsCaseSensitiveProperty = DependencyProperty.Register(
            "IsCaseSensitive", typeof(bool), typeof(StringFilterEditor), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        static StringFilterEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(StringFilterEditor), new FrameworkPropertyMetadata(typeof(StringFilterEditor)));
        }

        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        public bool IsCaseSensitive
        {
            get { return (bool)this.GetValue(IsCaseSensitiveProperty); }
            set { this.SetValue(IsCaseSensitiveProperty, value); }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new StringFilterEditorAutomationPeer(this);
        }
    }

    /// <summary>A string filter editor that suggests values as the user types.</summary>
    public class AutoCompleteStringFilterEditor : StringFilterEditor
    {
        static AutoCompleteStringFilterEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AutoCompleteStringFilterEditor), new FrameworkPropertyMetadata(typeof(AutoCompleteStringFilterEditor)));
        }

        /// <summary>Gets or sets the automation id given to the editor when it was first made.</summary>
        public string CachedAutomationId { get; set; }
    }

    /// <summary>Automation of a watermark text box.</summary>
    public class RadWatermarkTextBoxAutomationPeer : TextBoxAutomationPeer
    {
        public RadWatermarkTextBoxAutomationPeer(RadWatermarkTextBox owner) : base(owner)
        {
        }

        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }
    }

    /// <summary>Automation of a string filter editor.</summary>
    public class StringFilterEditorAutomationPeer : FrameworkElementAutomationPeer
    {
        public StringFilterEditorAutomationPeer(StringFilterEditor owner) : base(owner)
        {
        }

        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Edit;
        }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>A radio button.</summary>
    public class RadRadioButton : RadioButton
    {
    }

    /// <summary>A header that shows or hides its content.</summary>
    public class RadExpander : Expander
    {
    }

    /// <summary>An editor of a color: its template edits SelectedColor as text (#AARRGGBB or a color name).</summary>
    public class RadColorEditor : Control
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            "SelectedColor", typeof(System.Windows.Media.Color), typeof(RadColorEditor),
            new FrameworkPropertyMetadata(System.Windows.Media.Colors.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        static RadColorEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadColorEditor), new FrameworkPropertyMetadata(typeof(RadColorEditor)));
        }

        public System.Windows.Media.Color SelectedColor
        {
            get { return (System.Windows.Media.Color)this.GetValue(SelectedColorProperty); }
            set { this.SetValue(SelectedColorProperty, value); }
        }
    }
}
