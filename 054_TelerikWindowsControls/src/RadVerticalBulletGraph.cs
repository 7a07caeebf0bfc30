/*
 * A bullet graph laid out vertically. It sets a Vertical Orientation in its constructor and
 * derives its interval count from its height instead of its width.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.BulletGraph;

namespace Telerik.Windows.Controls
{
    [TemplatePart(Name = "PART_AxisPanel", Type = typeof(PositioningIndicatorPanel))]
    [TelerikToolboxCategory("Visualization")]
    public class RadVerticalBulletGraph : RadBulletGraphBase
    {
        /// <summary>
        /// Target height in pixels of one interval, smaller than the horizontal graph's 40.
        /// </summary>
        double minTickSize = 25;

        #region ctors
        static RadVerticalBulletGraph()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadVerticalBulletGraph), new FrameworkPropertyMetadata(typeof(RadVerticalBulletGraph)));
        }

        public RadVerticalBulletGraph()
        {
            RadBulletGraphBase.SetOrientation(this, Orientation.Vertical);
        }
        #endregion

        #region Methods

        protected override int CalculateIntervalCount()
        {
            // Example: a height of 200 gives 8 intervals, a height of 60 gives 2.4 and so 2, and
            // any height up to 12.5 gives 0.
            return Convert.ToInt32(this.ActualHeight/minTickSize);
        }

        #region OnInitialized

        /// <summary> Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.
        /// </summary>
        [Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(RadVerticalBulletGraph));
        }

        #endregion

        #endregion
    }
}
