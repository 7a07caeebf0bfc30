/*
 * Adds the ButtonsStyle and CommandButtonsVisibility dependency properties to the navigator and
 * applies ButtonsStyle to the seven named navigation and edit buttons in its template. A style
 * change runs OnButtonsStylePropertyChanged, which calls SetButtonsStyle. OnApplyTemplate calls
 * SetButtonsStyle again, because GetTemplateChild finds no buttons before the template is applied.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public partial class RadCollectionNavigator
    {
        /// <summary>
        /// Identifies the <see cref="ButtonsStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ButtonsStyleProperty = DependencyProperty.Register("ButtonsStyle",
            typeof(Style), typeof(RadCollectionNavigator), new PropertyMetadata(OnButtonsStylePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="CommandButtonsVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CommandButtonsVisibilityProperty = DependencyProperty.Register("CommandButtonsVisibility",
            typeof(Data.CollectionNavigator.CommandButtonsVisibility), typeof(RadCollectionNavigator), new PropertyMetadata(Data.CollectionNavigator.CommandButtonsVisibility.Add | Data.CollectionNavigator.CommandButtonsVisibility.Delete | Data.CollectionNavigator.CommandButtonsVisibility.Navigation));

        /// <summary>
        /// Recomputes the default style key so that a theme set later through StyleManager takes
        /// effect.
        /// </summary>
        public void ResetTheme()
        {
            SetDefaultStyleKey();
        }

        private void SetDefaultStyleKey()
        {
            // Maps the theme attached to this control to the style key registered for
            // RadCollectionNavigator in that theme.
            var theme = StyleManager.GetTheme(this);
            DefaultStyleKey = ThemeResourceKey.GetDefaultStyleKey(theme, typeof(RadCollectionNavigator));
        }

        public Style ButtonsStyle
        {
            get { return (Style)GetValue(RadCollectionNavigator.ButtonsStyleProperty); }
            set { SetValue(RadCollectionNavigator.ButtonsStyleProperty, value); }
        }

        private static void OnButtonsStylePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            RadCollectionNavigator owner = sender as RadCollectionNavigator;
            if (owner != null)
            {
                owner.SetButtonsStyle();
            }
        }

        internal void SetButtonsStyle()
        {
            // With a null style, the buttons keep whatever Style they already have.
            if (this.ButtonsStyle != null)
            {
                // Each name must match a named part in the control template, and a part that is
                // not found is skipped.
                SetButtonStyle("MoveCurrentToFirst");
                SetButtonStyle("MoveCurrentToPrevious");
                SetButtonStyle("MoveCurrentToNext");
                SetButtonStyle("MoveCurrentToLast");
                SetButtonStyle("AddNew");
                SetButtonStyle("BeginEdit");
                SetButtonStyle("Delete");
            }
        }

        internal void SetButtonStyle(string buttonName)
        {
            // The as cast also skips a part that exists but is not a RadButton.
            RadButton button = this.GetTemplateChild(buttonName) as RadButton;
            if (button != null)
            {
                button.Style = this.ButtonsStyle;
            }
        }

        /// <summary>
        /// Flags value whose default combines Add, Delete and Navigation with a bitwise OR.
        /// </summary>
        public Data.CollectionNavigator.CommandButtonsVisibility CommandButtonsVisibility
        {
            get { return (Data.CollectionNavigator.CommandButtonsVisibility)this.GetValue(RadCollectionNavigator.CommandButtonsVisibilityProperty); }
            set { this.SetValue(RadCollectionNavigator.CommandButtonsVisibilityProperty, value); }
        }
    }
}
