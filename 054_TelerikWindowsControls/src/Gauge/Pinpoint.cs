/*
 * Defines a themable marker control that sits centred on its scale. The constructor puts it
 * halfway along both relative scale axes, centres its alignment, and sets automatic rotation for
 * radial scales. ResetTheme swaps its default style key for a theme-specific key when an element
 * theme is found. Its stroke thickness defaults to 1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Automation.Peers;

namespace Telerik.Windows.Controls.Gauge
{
    public class Pinpoint : Control, IThemable
    {
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(Pinpoint), new PropertyMetadata((double)1));

        static Pinpoint()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Pinpoint), new FrameworkPropertyMetadata(typeof(Pinpoint)));
        }

        public Pinpoint()
        {
            // A relative value of 0.5 on both axes places it halfway across and halfway down the
            // scale's area.
            ScaleObject.SetRelativeX(this, 0.5);
            ScaleObject.SetRelativeY(this, 0.5);
            this.VerticalAlignment = VerticalAlignment.Center;
            this.HorizontalAlignment = HorizontalAlignment.Center;

            RadialScale.SetRotationMode(this, RotationMode.Automatic);
        }

        public double StrokeThickness
        {
            get { return (double)this.GetValue(StrokeThicknessProperty); }
            set { this.SetValue(StrokeThicknessProperty, value); }
        }

        /// <exclude />
        public void ResetTheme()
        {
            Theme theme = GaugeHelper.GetElementTheme(this);
            // Without an element theme, the current style key is left unchanged.
            if (theme != null)
            {
                this.DefaultStyleKey = new ThemeResourceKey(theme.GetType(), this.GetType());
            }
        }

        /// <exclude />
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(Pinpoint));
        }

        /// <exclude />
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Supplies a dedicated automation peer for this control.
            return new Telerik.Windows.Automation.Peers.PinpointAutomationPeer(this);
        }
    }
}
