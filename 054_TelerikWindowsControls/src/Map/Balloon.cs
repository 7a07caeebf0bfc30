/*
 * Content control whose look comes from a theme style. The static constructor overrides the
 * default style key for the Balloon type, and OnInitialized, after the base call, gives
 * StyleManager the same key.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Map
{
    public class Balloon : ContentControl
    {
        static Balloon()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Balloon), new FrameworkPropertyMetadata(typeof(Balloon)));
        }

        public Balloon()
        {  
        }

        [Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(Balloon));
        }
    }
}
