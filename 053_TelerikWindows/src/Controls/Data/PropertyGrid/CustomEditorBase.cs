/*
 * Templated control that exposes a source value and an editor element as dependency properties and
 * chooses its style key in two ways. WPF metadata supplies the key at type level. The theme
 * reported by StyleManager supplies it per instance through ResetTheme.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    public class CustomEditorBase : Control, IThemable
    {
        /// <summary>
        /// Typed as object with default metadata, so the default is null and any value is accepted
        /// with no change callback.
        /// </summary>
        public static readonly DependencyProperty SourcePropertyProperty = DependencyProperty.Register("SourceProperty", typeof(object), typeof(CustomEditorBase), new PropertyMetadata());
        /// <summary>
        /// Registered as FrameworkElement, so the getter's cast only ever sees null or a
        /// FrameworkElement.
        /// </summary>
        public static readonly DependencyProperty EditorProperty = DependencyProperty.Register("Editor", typeof(FrameworkElement), typeof(CustomEditorBase), new PropertyMetadata(null));

        public object SourceProperty
        {
            get
            {
                return this.GetValue(SourcePropertyProperty);
            }
            set
            {
                this.SetValue(SourcePropertyProperty, value);
            }
        }

        public FrameworkElement Editor
        {
            get
            {
                return (FrameworkElement)this.GetValue(EditorProperty);
            }
            set
            {
                this.SetValue(EditorProperty, value);
            }
        }

        /// <summary>
        /// Points WPF at the implicit style keyed by this type instead of Control's. Derived
        /// classes repeat this for their own type.
        /// </summary>
        static CustomEditorBase()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CustomEditorBase), new FrameworkPropertyMetadata(typeof(CustomEditorBase)));
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            // Runs after base initialization. A subclass that calls base first and then sets its
            // own type ends up with its key winning.
            StyleManager.SetDefaultStyleKey(this, typeof(CustomEditorBase));
        }

        public CustomEditorBase()
        {
            TelerikLicense.Verify(this);
        }

        /// <summary>
        /// Recomputes DefaultStyleKey from the theme currently attached through StyleManager.
        /// </summary>
        public void ResetTheme()
        {
            this.SetDefaultStyleKey();
        }

        private void SetDefaultStyleKey()
        {
            Theme theme = StyleManager.GetTheme(this);
            // Uses the fixed CustomEditorBase type, not GetType(), so a subclass calling
            // ResetTheme receives the base type's key for that theme.
            this.DefaultStyleKey = ThemeResourceKey.GetDefaultStyleKey(theme, typeof(CustomEditorBase));
        }
    }
}
