/*
 * A tick element for a vertical axis. It registers its own type as the default style key, both
 * through property metadata and again through StyleManager after base initialization.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.DataBars
{
    public sealed class VerticalDataAxisTick : DataAxisTickBase
    {
        static VerticalDataAxisTick()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VerticalDataAxisTick), new FrameworkPropertyMetadata(typeof(VerticalDataAxisTick)));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(VerticalDataAxisTick));
        }
    }
}
