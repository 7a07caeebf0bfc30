// Stand-in for control core types the client uses beside the grid (Telerik.Windows.Controls, .Navigation, .Input):
// the tab control, the window's response-button role and window commands, the VisualStudio2013 palette and the
// numeric up-down, built on the WPF controls.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>A tab control.</summary>
    public class RadTabControl : TabControl
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadTabItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is RadTabItem;
        }
    }

    /// <summary>A tab of a tab control.</summary>
    public class RadTabItem : TabItem
    {
    }

    /// <summary>The role of a button in a dialog.</summary>
    public enum ResponseButton
    {
        None,
        Accept,
        Cancel
    }

    /// <summary>A window; here it carries the ResponseButton role that dialogs give their buttons.</summary>
    public class RadWindow : Window
    {
        /// <summary>
        /// This stub derives the window from the WPF Window class, unlike Telerik's RadWindow,
        /// which is a control built on its own WindowBase, a HeaderedContentControl, rather than a
        /// System.Windows.Window.
        /// </summary>
        public static readonly DependencyProperty ResponseButtonProperty = DependencyProperty.RegisterAttached(
            "ResponseButton", typeof(ResponseButton), typeof(RadWindow), new PropertyMetadata(ResponseButton.None));

        public static ResponseButton GetResponseButton(DependencyObject element)
        {
            return (ResponseButton)element.GetValue(ResponseButtonProperty);
        }

        public static void SetResponseButton(DependencyObject element, ResponseButton value)
        {
            element.SetValue(ResponseButtonProperty, value);
        }
    }

    /// <summary>Commands of a window's title bar.</summary>
    public static class WindowCommands
    {
        public static readonly RoutedUICommand Close = new RoutedUICommand("Close", "Close", typeof(WindowCommands));
        public static readonly RoutedUICommand Maximize = new RoutedUICommand("Maximize", "Maximize", typeof(WindowCommands));
        public static readonly RoutedUICommand Minimize = new RoutedUICommand("Minimize", "Minimize", typeof(WindowCommands));
        public static readonly RoutedUICommand Restore = new RoutedUICommand("Restore", "Restore", typeof(WindowCommands));
    }

    /// <summary>The shared colors of the VisualStudio2013 theme, with its Light, Dark and Blue presets.</summary>
    public sealed class VisualStudio2013Palette
    {
        private static readonly VisualStudio2013Palette Instance = new VisualStudio2013Palette();

        private VisualStudio2013Palette()
        {
            LoadPreset(ColorVariation.Light, this);
        }

        public enum ColorVariation
        {
            Light,
            Dark,
            Blue
        }

        /// <summary>The palette the theme's controls use.</summary>
        public static VisualStudio2013Palette Palette
        {
            get { return Instance; }
        }

        public Color AccentColor { get; set; }

        public Color AccentDarkColor { get; set; }

        public Color AccentMainColor { get; set; }

        public Color AlternativeColor { get; set; }

        public Color BasicColor { get; set; }

        public Color ComplementaryColor { get; set; }

        public Color DefaultForegroundColor { get; set; }

        public Color HeaderColor { get; set; }

        public Color MainColor { get; set; }

        public Color MarkerColor { get; set; }

        public Color MouseOverColor { get; set; }

        public Color PrimaryColor { get; set; }

        public Color SelectedColor { get; set; }

        public Color SemiBasicColor { get; set; }

        public Color StrongColor { get; set; }

        public Color ValidationColor { get; set; }

        /// <summary>Sets every color of the palette to those of a preset.</summary>
        public static void LoadPreset(ColorVariation variation)
        {
            LoadPreset(variation, Instance);
        }

        private static void LoadPreset(ColorVariation variation, VisualStudio2013Palette palette)
        {
            // Order: Main, Primary, Basic, SemiBasic, Strong, Marker, Alternative, MouseOver, Header, Complementary,
            // Selected, Accent, AccentDark, AccentMain, DefaultForeground, Validation.
            string[] colors;
            switch (variation)
            {
                case ColorVariation.Dark:
                    colors = new[] { "#FF1E1E1E", "#FF2D2D30", "#FF3F3F46", "#FF434346", "#FF999999", "#FFF1F1F1", "#FF252526", "#FF3E3E40", "#FF2D2D30", "#FF333337", "#FFFFFFFF", "#FF3399FF", "#FF007ACC", "#FF0E639C", "#FFF1F1F1", "#FFFF3333" };
                    break;
                case ColorVariation.Blue:
                    colors = new[] { "#FFFFFFFF", "#FFE6E7ED", "#FFCCCEDB", "#FFE0E3E6", "#FF717171", "#FF1E1E1E", "#FFF5F5F5", "#FFFFF29D", "#FF293955", "#FFDBDDE6", "#FFFFFFFF", "#FF3399FF", "#FF0E70C0", "#FF007ACC", "#FF1E1E1E", "#FFFF3333" };
                    break;
                default:
                    colors = new[] { "#FFFFFFFF", "#FFF5F5F5", "#FFCCCEDB", "#FFE0E3E6", "#FF717171", "#FF1E1E1E", "#FFF5F5F5", "#FFC9DEF5", "#FFEEEEF2", "#FFDBDDE6", "#FFFFFFFF", "#FF3399FF", "#FF0E70C0", "#FF007ACC", "#FF1E1E1E", "#FFFF3333" };
                    break;
            }

            Func<int, Color> at = i => (Color)ColorConverter.ConvertFromString(colors[i]);
            palette.MainColor = at(0);
            palette.PrimaryColor = at(1);
            palette.BasicColor = at(2);
            palette.SemiBasicColor = at(3);
            palette.StrongColor = at(4);
            palette.MarkerColor = at(5);
            palette.AlternativeColor = at(6);
            palette.MouseOverColor = at(7);
            palette.HeaderColor = at(8);
            palette.ComplementaryColor = at(9);
            palette.SelectedColor = at(10);
            palette.AccentColor = at(11);
            palette.AccentDarkColor = at(12);
            palette.AccentMainColor = at(13);
            palette.DefaultForegroundColor = at(14);
            palette.ValidationColor = at(15);
        }
    }

    /// <summary>A change of a range control's value.</summary>
    public class RadRangeBaseValueChangedEventArgs : RadRoutedEventArgs
    {
        public RadRangeBaseValueChangedEventArgs(RoutedEvent routedEvent, object source, double? oldValue, double? newValue)
            : base(routedEvent, source)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public double? OldValue { get; private set; }

        public double? NewValue { get; private set; }
    }

    /// <summary>
    /// A number box with increase and decrease buttons (template parts PART_TextBox, PART_IncreaseButton,
    /// PART_DecreaseButton); the value is kept between Minimum and Maximum and steps by SmallChange.
    /// </summary>
    public class RadNumericUpDown : Control
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double?), typeof(RadNumericUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, CoerceValue));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double), typeof(RadNumericUpDown), new PropertyMetadata(0d, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double), typeof(RadNumericUpDown), new PropertyMetadata(100d, OnRangeChanged));

        public static readonly DependencyProperty SmallChangeProperty = DependencyProperty.Register(
            "SmallChange", typeof(double), typeof(RadNumericUpDown), new PropertyMetadata(1d));

        public static readonly DependencyProperty NumberDecimalDigitsProperty = DependencyProperty.Register(
            "NumberDecimalDigits", typeof(int), typeof(RadNumericUpDown), new PropertyMetadata(0, (d, e) => ((RadNumericUpDown)d).ShowValue()));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            "ValueChanged", RoutingStrategy.Bubble, typeof(EventHandler<RadRangeBaseValueChangedEventArgs>), typeof(RadNumericUpDown));

        private TextBox textBox;

        static RadNumericUpDown()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadNumericUpDown), new FrameworkPropertyMetadata(typeof(RadNumericUpDown)));
        }

        public event EventHandler<RadRangeBaseValueChangedEventArgs> ValueChanged
        {
            add { this.AddHandler(ValueChangedEvent, value); }
            remove { this.RemoveHandler(ValueChangedEvent, value); }
        }

        public double? Value
        {
            get { return (double?)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }

        public double Minimum
        {
            get { return (double)this.GetValue(MinimumProperty); }
            set { this.SetValue(MinimumProperty, value); }
        }

        public double Maximum
        {
            get { return (double)this.GetValue(MaximumProperty); }
            set { this.SetValue(MaximumProperty, value); }
        }

        public double SmallChange
        {
            get { return (double)this.GetValue(SmallChangeProperty); }
            set { this.SetValue(SmallChangeProperty, value); }
        }

        public int NumberDecimalDigits
        {
            get { return (int)this.GetValue(NumberDecimalDigitsProperty); }
            set { this.SetValue(NumberDecimalDigitsProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (this.textBox != null)
            {
                this.textBox.LostFocus -= this.OnTextBoxLostFocus;
                this.textBox.KeyDown -= this.OnTextBoxKeyDown;
            }

            this.textBox = this.GetTemplateChild("PART_TextBox") as TextBox;
            if (this.textBox != null)
            {
                this.textBox.LostFocus += this.OnTextBoxLostFocus;
                this.textBox.KeyDown += this.OnTextBoxKeyDown;
            }

            var increase = this.GetTemplateChild("PART_IncreaseButton") as ButtonBase;
            if (increase != null)
            {
                increase.Click += (s, e) => this.Step(1);
            }

            var decrease = this.GetTemplateChild("PART_DecreaseButton") as ButtonBase;
            if (decrease != null)
            {
                decrease.Click += (s, e) => this.Step(-1);
            }

            this.ShowValue();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Up || e.Key == Key.Down)
            {
                this.CommitText();
                this.Step(e.Key == Key.Up ? 1 : -1);
                e.Handled = true;
            }
        }

        /// <summary>Focuses the text box and selects its text.</summary>
        private void FocusTextBox()
        {
            if (this.textBox != null)
            {
                this.textBox.Focus();
                this.textBox.SelectAll();
            }
        }

        private void Step(int direction)
        {
            this.Value = (this.Value ?? this.Minimum) + (direction * this.SmallChange);
            this.FocusTextBox();
        }

        private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                this.CommitText();
            }
        }

        private void OnTextBoxLostFocus(object sender, RoutedEventArgs e)
        {
            this.CommitText();
        }

        /// <summary>Takes the typed number; empty text clears the value, text that is no number is undone.</summary>
        private void CommitText()
        {
            if (this.textBox == null)
            {
                return;
            }

            double parsed;
            if (string.IsNullOrWhiteSpace(this.textBox.Text))
            {
                this.Value = null;
            }
            else if (double.TryParse(this.textBox.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out parsed))
            {
                this.Value = parsed;
            }

            this.ShowValue();
        }

        private void ShowValue()
        {
            if (this.textBox != null)
            {
                this.textBox.Text = this.Value.HasValue ? this.Value.Value.ToString("F" + this.NumberDecimalDigits, CultureInfo.CurrentCulture) : string.Empty;
            }
        }

        private static object CoerceValue(DependencyObject d, object value)
        {
            var control = (RadNumericUpDown)d;
            var number = (double?)value;
            return number.HasValue ? Math.Max(control.Minimum, Math.Min(control.Maximum, number.Value)) : null;
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (RadNumericUpDown)d;
            control.ShowValue();
            control.RaiseEvent(new RadRangeBaseValueChangedEventArgs(ValueChangedEvent, control, (double?)e.OldValue, (double?)e.NewValue));
        }
    }
}
