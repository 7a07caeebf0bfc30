// Stand-in for the control core (Telerik.Windows.Controls): themes, style keys, licence check, localization (English
// texts in Strings.resx), keyboard state, small math helpers and the scrolling/popup contracts that the control parts
// call.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>A visual theme: a named set of control styles.</summary>
    public class Theme
    {
        public Theme()
        {
        }

        public Theme(Uri source)
        {
            this.Source = source;
        }

        /// <summary>Gets or sets the resource dictionary of the theme.</summary>
        public Uri Source { get; set; }

        /// <summary>Gets the name of the theme (the class name without "Theme").</summary>
        public virtual string Name
        {
            get { return this.GetType().Name.Replace("Theme", string.Empty); }
        }
    }

    /// <summary>The default theme.</summary>
    public class Office_BlackTheme : Theme
    {
    }

    public class Windows8Theme : Theme
    {
    }

    public class Windows8TouchTheme : Theme
    {
    }

    public class Expression_DarkTheme : Theme
    {
    }

    /// <summary>Known themes by name.</summary>
    public static class ThemeManager
    {
        private static readonly Dictionary<string, Theme> standardThemes = new Dictionary<string, Theme>
        {
            { "Office_Black", new Office_BlackTheme() },
            { "Windows8", new Windows8Theme() },
            { "Windows8Touch", new Windows8TouchTheme() },
            { "Expression_Dark", new Expression_DarkTheme() },
        };

        public static string DefaultThemeName
        {
            get { return "Office_Black"; }
        }

        public static IDictionary<string, Theme> StandardThemes
        {
            get { return standardThemes; }
        }

        /// <summary>Finds a theme by its name, with or without the underscore.</summary>
        public static Theme FromName(string name)
        {
            foreach (var pair in standardThemes)
            {
                if (string.Equals(pair.Key, name, StringComparison.OrdinalIgnoreCase) || string.Equals(pair.Key.Replace("_", string.Empty), name, StringComparison.OrdinalIgnoreCase))
                {
                    return pair.Value;
                }
            }

            return null;
        }
    }

    /// <summary>A control that re-reads its style when its theme changes.</summary>
    public interface IThemable
    {
        void ResetTheme();
    }

    /// <summary>Marks a control class as themable.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ThemableAttribute : Attribute
    {
    }

    /// <summary>The toolbox category of a control.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TelerikToolboxCategoryAttribute : Attribute
    {
        public TelerikToolboxCategoryAttribute(string category)
        {
            this.Category = category;
        }

        public string Category { get; private set; }
    }

    /// <summary>Resource key of a control's style within a theme.</summary>
    public class ThemeResourceKey : ResourceKey
    {
        public ThemeResourceKey()
        {
        }

        public ThemeResourceKey(Type themeType, Type elementType)
        {
            this.ThemeType = themeType;
            this.ElementType = elementType;
        }

        public Type ThemeType { get; set; }

        public Type ElementType { get; set; }

        public override System.Reflection.Assembly Assembly
        {
            get { return this.ElementType != null ? this.ElementType.Assembly : null; }
        }

        /// <summary>The style key of a control: the control type itself for the default theme, else a theme key.</summary>
        public static object GetDefaultStyleKey(Theme theme, Type elementType)
        {
            if (theme == null || theme.GetType() == typeof(Office_BlackTheme))
            {
                return elementType;
            }

            return new ThemeResourceKey(theme.GetType(), elementType);
        }

        public override bool Equals(object obj)
        {
            var other = obj as ThemeResourceKey;
            return other != null && other.ThemeType == this.ThemeType && other.ElementType == this.ElementType;
        }

        public override int GetHashCode()
        {
            return (this.ThemeType == null ? 0 : this.ThemeType.GetHashCode()) ^ (this.ElementType == null ? 0 : this.ElementType.GetHashCode());
        }
    }

    /// <summary>Applies themes to controls through an inherited attached property.</summary>
    public static class StyleManager
    {
        public static readonly DependencyProperty ThemeProperty = DependencyProperty.RegisterAttached(
            "Theme", typeof(Theme), typeof(StyleManager), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, OnThemeChanged));

        static StyleManager()
        {
            IsEnabled = true;
        }

        /// <summary>Gets or sets the theme that controls without their own theme use.</summary>
        public static Theme ApplicationTheme { get; set; }

        /// <summary>Gets or sets a value indicating whether themes are applied at all.</summary>
        public static bool IsEnabled { get; set; }

        public static Theme GetTheme(DependencyObject element)
        {
            return (Theme)element.GetValue(ThemeProperty);
        }

        public static void SetTheme(DependencyObject element, Theme value)
        {
            element.SetValue(ThemeProperty, value);
        }

        /// <summary>Gives the element the theme of its parent, unless it has its own.</summary>
        public static void SetThemeFromParent(DependencyObject element, DependencyObject parent)
        {
            if (element == null || parent == null || element.ReadLocalValue(ThemeProperty) != DependencyProperty.UnsetValue)
            {
                return;
            }

            var theme = GetTheme(parent);
            if (theme != null)
            {
                SetTheme(element, theme);
            }
        }

        /// <summary>Sets the style key of a control for its current theme.</summary>
        public static void SetDefaultStyleKey(Control control, Type type)
        {
            if (control == null)
            {
                return;
            }

            var key = ThemeResourceKey.GetDefaultStyleKey(GetTheme(control) ?? ApplicationTheme, type);
            control.SetValue(DefaultStyleKeyPropertyAccessor.Property, key);
        }

        private static void OnThemeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var themable = d as IThemable;
            if (themable != null && IsEnabled)
            {
                themable.ResetTheme();
            }
        }

        /// <summary>Reaches FrameworkElement's protected style key property.</summary>
        private sealed class DefaultStyleKeyPropertyAccessor : FrameworkElement
        {
            public static DependencyProperty Property
            {
                get { return DefaultStyleKeyProperty; }
            }
        }
    }

    /// <summary>Licence check of the controls. No licence ships with this build, so every check finds none.</summary>
    public static class TelerikLicense
    {
        /// <summary>Checks the licence of a control; with no licence present it reports the control as unlicensed.</summary>
        public static void Verify(object control)
        {
            Trace.TraceWarning("No licence found for {0}.", control == null ? "(null)" : control.GetType().Name);
        }
    }

    /// <summary>Localized strings of the controls, read from a resource manager.</summary>
    public class LocalizationManager
    {
        private static LocalizationManager manager = new LocalizationManager();

        /// <summary>The English texts (Strings.resx) read when no resource manager is set.</summary>
        private static readonly ResourceSet EnglishTexts =
            new ResourceSet(typeof(LocalizationManager).Assembly.GetManifestResourceStream("Telerik.Windows.Controls.Strings.resources"));

        public static LocalizationManager Manager
        {
            get { return manager; }
            set { manager = value ?? new LocalizationManager(); }
        }

        /// <summary>Gets or sets the resource manager the strings come from; unset, the English texts answer.</summary>
        public ResourceManager ResourceManager { get; set; }

        public CultureInfo Culture { get; set; }

        /// <summary>The string under the key; the key itself when no resource holds it.</summary>
        public static string GetString(string key)
        {
            return Manager.GetStringOverride(key);
        }

        public virtual string GetStringOverride(string key)
        {
            string value = null;
            if (key != null)
            {
                value = this.ResourceManager != null
                    ? this.ResourceManager.GetString(key, this.Culture ?? CultureInfo.CurrentUICulture)
                    : EnglishTexts.GetString(key);
            }

            return value ?? key;
        }
    }

    /// <summary>State of the modifier keys.</summary>
    public static class KeyboardModifiers
    {
        static KeyboardModifiers()
        {
            ModifierKeysFunc = () => Keyboard.Modifiers;
        }

        /// <summary>Gets or sets the source of the modifier state (the keyboard by default).</summary>
        public static Func<ModifierKeys> ModifierKeysFunc { get; set; }

        public static bool IsControlDown
        {
            get { return (ModifierKeysFunc() & ModifierKeys.Control) == ModifierKeys.Control; }
        }

        public static bool IsShiftDown
        {
            get { return (ModifierKeysFunc() & ModifierKeys.Shift) == ModifierKeys.Shift; }
        }

        public static bool IsAltDown
        {
            get { return (ModifierKeysFunc() & ModifierKeys.Alt) == ModifierKeys.Alt; }
        }

        /// <summary>Gets a value indicating whether the shortcut key (Control) is down.</summary>
        public static bool IsShortcutKeyDown
        {
            get { return IsControlDown; }
        }
    }

    /// <summary>Comparisons of doubles with a tolerance for rounding.</summary>
    public static class DoubleUtil
    {
        private const double Epsilon = 2.2204460492503131E-16;

        public static bool AreClose(double value1, double value2)
        {
            if (value1 == value2)
            {
                return true;
            }

            double eps = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * Epsilon;
            double delta = value1 - value2;
            return -eps < delta && eps > delta;
        }

        public static bool AreClose(Size size1, Size size2)
        {
            return AreClose(size1.Width, size2.Width) && AreClose(size1.Height, size2.Height);
        }

        public static bool AreClose(Vector vector1, Vector vector2)
        {
            return AreClose(vector1.X, vector2.X) && AreClose(vector1.Y, vector2.Y);
        }

        public static bool AreClose(Rect rect1, Rect rect2)
        {
            return AreClose(rect1.X, rect2.X) && AreClose(rect1.Y, rect2.Y) && AreClose(rect1.Width, rect2.Width) && AreClose(rect1.Height, rect2.Height);
        }

        public static bool AreClose(Point point1, Point point2)
        {
            return AreClose(point1.X, point2.X) && AreClose(point1.Y, point2.Y);
        }

        public static bool GreaterThan(double value1, double value2)
        {
            return value1 > value2 && !AreClose(value1, value2);
        }

        public static bool GreaterThanOrClose(double value1, double value2)
        {
            return value1 > value2 || AreClose(value1, value2);
        }

        public static bool LessThan(double value1, double value2)
        {
            return value1 < value2 && !AreClose(value1, value2);
        }

        public static bool LessThanOrClose(double value1, double value2)
        {
            return value1 < value2 || AreClose(value1, value2);
        }

        public static bool IsOne(double value)
        {
            return Math.Abs(value - 1.0) < 10.0 * Epsilon;
        }

        public static bool IsZero(double value)
        {
            return Math.Abs(value) < 10.0 * Epsilon;
        }

        public static bool IsNaN(double value)
        {
            return double.IsNaN(value);
        }
    }

    /// <summary>Range checks.</summary>
    public static class MathUtilities
    {
        /// <summary>True when min &lt;= value &lt; max.</summary>
        public static bool IsInRange(int value, int min, int max)
        {
            return value >= min && value < max;
        }
    }

    /// <summary>Registration of dependency properties.</summary>
    public static class DependencyPropertyExtensions
    {
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata metadata = null, ValidateValueCallback validate = null)
        {
            return DependencyProperty.Register(name, propertyType, ownerType, metadata, validate);
        }

        public static DependencyPropertyKey RegisterReadOnly(string name, Type propertyType, Type ownerType, PropertyMetadata metadata = null, ValidateValueCallback validate = null)
        {
            return DependencyProperty.RegisterReadOnly(name, propertyType, ownerType, metadata, validate);
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata metadata = null, ValidateValueCallback validate = null)
        {
            return DependencyProperty.RegisterAttached(name, propertyType, ownerType, metadata, validate);
        }

        public static DependencyPropertyKey RegisterAttachedReadOnly(string name, Type propertyType, Type ownerType, PropertyMetadata metadata = null, ValidateValueCallback validate = null)
        {
            return DependencyProperty.RegisterAttachedReadOnly(name, propertyType, ownerType, metadata, validate);
        }
    }

    /// <summary>The root visual of the running application.</summary>
    public static class ApplicationHelper
    {
        public static FrameworkElement RootVisual
        {
            get
            {
                var app = Application.Current;
                return app != null ? app.MainWindow : null;
            }
        }

        /// <summary>The top element above the given one (its window, or the topmost visual).</summary>
        public static FrameworkElement GetRootVisual(DependencyObject element)
        {
            var window = element != null ? Window.GetWindow(element) : null;
            if (window != null)
            {
                return window;
            }

            FrameworkElement root = element as FrameworkElement;
            DependencyObject current = element;
            while (current != null)
            {
                if (current is FrameworkElement)
                {
                    root = (FrameworkElement)current;
                }

                current = current is Visual ? VisualTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current);
            }

            return root ?? RootVisual;
        }
    }

    /// <summary>The focused element within the focus scope of an element.</summary>
    public static class FocusManagerHelper
    {
        public static object GetFocusedElement(DependencyObject element)
        {
            if (element == null)
            {
                return Keyboard.FocusedElement;
            }

            var scope = FocusManager.GetFocusScope(element);
            return (scope != null ? FocusManager.GetFocusedElement(scope) : null) ?? Keyboard.FocusedElement;
        }
    }

    /// <summary>Shows the wait cursor during a long operation.</summary>
    public static class CursorManager
    {
        public static void PerformTimeConsumingOperation(FrameworkElement element, Action action)
        {
            var previous = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                action();
            }
            finally
            {
                Mouse.OverrideCursor = previous;
            }
        }
    }

    /// <summary>Feature-use tracing; writes to the trace listeners.</summary>
    public static class TraceMonitor
    {
        public static void TrackAtomicFeature(object sender, string feature, string data = null)
        {
            Trace.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0}: {1} {2}", sender == null ? string.Empty : sender.GetType().Name, feature, data));
        }
    }

    /// <summary>Security permissions of the running code.</summary>
    public abstract class RadControl : Control
    {
        /// <summary>Full trust: the desktop application always has the permissions.</summary>
        public static bool HasPermissions()
        {
            return AppDomain.CurrentDomain.IsFullyTrusted;
        }
    }

    /// <summary>Automation status text of a control.</summary>
    public static class AutomationExtensions
    {
        /// <summary>The item status of an element: its name and enabled, selected and focused state.</summary>
        public static string GetBaseControlItemStatus(this FrameworkElement element)
        {
            if (element == null)
            {
                return string.Empty;
            }

            return string.Format(CultureInfo.InvariantCulture, "{0};IsEnabled={1};IsFocused={2};", element.Name, element.IsEnabled, element.IsKeyboardFocusWithin);
        }
    }

    /// <summary>Clipboard access.</summary>
    public interface IClipboardProvider
    {
        void SetDataObject(IDataObject data);

        IDataObject GetDataObject();

        bool GetIsEnabled();
    }

    /// <summary>Scrolling state of a drop target.</summary>
    public interface IScrollingInfo
    {
        double ExtentHeight { get; }

        double ExtentWidth { get; }

        double HorizontalOffset { get; }

        double VerticalOffset { get; }

        double ViewportHeight { get; }

        double ViewportWidth { get; }

        Point TransformFromDropTargetToViewPort(Point positionInDropTarget);
    }

    /// <summary>The owner of a popup that closes itself on outside input.</summary>
    public interface IPopupWrapperOwner
    {
        bool ShouldCloseOnKeyboardFocusWithinChanged(UIElement eventOriginalSource);

        bool ShouldCloseOnMouseButtonDown(UIElement eventOriginalSource);

        bool ShouldCloseOnMouseButtonUp(UIElement eventOriginalSource);

        bool ShouldRecaptureMouse(DependencyObject eventOriginalSource);
    }

    /// <summary>A popup wrapper.</summary>
    public interface IPopupWrapper : IDisposable
    {
        event EventHandler Opened;

        event EventHandler Closed;

        bool IsOpen { get; set; }
    }

    /// <summary>Wraps a popup, closing it when the owner says input outside it should close it.</summary>
    public class AutoClosePopupWrapper : IPopupWrapper
    {
        private readonly Popup popup;
        private readonly IPopupWrapperOwner owner;

        public AutoClosePopupWrapper(Popup popup, IPopupWrapperOwner owner, bool closeOnOutsideClick)
        {
            this.popup = popup;
            this.owner = owner;
            this.popup.Opened += this.OnOpened;
            this.popup.Closed += this.OnClosed;
            if (closeOnOutsideClick)
            {
                this.popup.StaysOpen = false;
            }
        }

        public event EventHandler Opened;

        public event EventHandler Closed;

        public bool IsOpen
        {
            get { return this.popup.IsOpen; }
            set { this.popup.IsOpen = value; }
        }

        public void Dispose()
        {
            this.popup.Opened -= this.OnOpened;
            this.popup.Closed -= this.OnClosed;
        }

        private void OnOpened(object sender, EventArgs e)
        {
            var handler = this.Opened;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnClosed(object sender, EventArgs e)
        {
            var handler = this.Closed;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }

    /// <summary>Base of view models: property change notification.</summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void RaisePropertyChanged(string propertyName)
        {
            this.OnPropertyChanged(propertyName);
        }
    }

    /// <summary>Visible when true.</summary>
    public class BooleanToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility && (Visibility)value == Visibility.Visible;
        }
    }

    /// <summary>Negates a boolean, both ways.</summary>
    public class InvertedBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }
    }

    /// <summary>True when visible.</summary>
    public class VisibilityToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility && (Visibility)value == Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>What a row does with its edit when it loses the focus.</summary>
    public enum ActionOnLostFocus
    {
        CommitEdit,
        CancelEdit,
        None,
    }
}

namespace Telerik.Windows.Media
{
    /// <summary>Shared frozen brushes.</summary>
    public static class Brushes
    {
        public static System.Windows.Media.Brush Transparent
        {
            get { return System.Windows.Media.Brushes.Transparent; }
        }
    }
}
