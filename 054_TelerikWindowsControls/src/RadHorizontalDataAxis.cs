/*
 * A horizontal data axis, whose width sets how many tick intervals fit. It registers its own type
 * as the default style key, both through metadata and through StyleManager after base
 * initialization, and it supplies its own automation peer.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Telerik.Windows.Automation.Peers;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents an horizontal data axis.
    /// </summary>
    [TelerikToolboxCategory("Visualization")]
    public class RadHorizontalDataAxis : RadDataAxisBase
    {
        static RadHorizontalDataAxis()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadHorizontalDataAxis), new FrameworkPropertyMetadata(typeof(RadHorizontalDataAxis)));
        }
        
        /// <summary>
        /// Example: a 400-pixel-wide axis with the default TicksDistance of 40 allows up to 10
        /// intervals when no Step is set.
        /// </summary>
        internal override double ActualLength
        {
            get { return this.ActualWidth; }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(RadHorizontalDataAxis));
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Accessibility clients see this axis through its own peer type rather than the base
            // control peer.
            return new RadHorizontalDataAxisAutomationPeer(this);
        }
    }
}
