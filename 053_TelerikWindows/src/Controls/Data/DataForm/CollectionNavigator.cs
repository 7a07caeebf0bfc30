using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Data.DataForm
{
    /// <summary>
    /// CollectionNavigator control is used in the RadDataForm.
    /// </summary>
    public class CollectionNavigator : Control, IThemable
    {
        public CollectionNavigator()
        {
        }

        static CollectionNavigator()
        {
            // Points the default style lookup at this type so themes resolve the navigator's
            // template.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CollectionNavigator), new FrameworkPropertyMetadata(typeof(CollectionNavigator)));
        }

        /// <summary>
        /// Invoked when Telerik.Windows.Controls.Control.InitializeComponent() is executed and the control has completed registration.
        /// Call Telerik.Windows.Controls.StyleManager.SetDefaultStyleKey(Telerik.Windows.Controls.Control,System.Type) or
        /// Telerik.Windows.Controls.StyleManager.SetDefaultStyleKey(Telerik.Windows.Controls.Control,System.Type) when inheriting from Control.
        /// </summary>
        /// <param name="e">The data for the event.</param>
        protected override void OnInitialized(System.EventArgs e)
        {
            // The base call runs first, and then the Telerik style key is set again so theming
            // through StyleManager applies.
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(CollectionNavigator));
        }

        /// <summary>
        /// Reverts the control's style to the project style settings from Telerik.Windows.Controls.Theming.
        /// </summary>
        public void ResetTheme()
        {
            // Setting the key again makes the style manager apply the default theme style.
            StyleManager.SetDefaultStyleKey(this, typeof(CollectionNavigator));
        }
    }
}
