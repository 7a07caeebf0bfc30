/*
 * A bullet graph laid out horizontally. Its constructor sets the Orientation attached value, the
 * same one BarItem and EllipseItem query through RadBulletGraphBase. The number of scale intervals
 * follows the control's width.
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
    public class RadHorizontalBulletGraph : RadBulletGraphBase
    {
        /// <summary>
        /// Target width in pixels of one interval.
        /// </summary>
        double minTickSize = 40;

        #region ctors
        static RadHorizontalBulletGraph()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadHorizontalBulletGraph), new FrameworkPropertyMetadata(typeof(RadHorizontalBulletGraph)));
        }

        public RadHorizontalBulletGraph()
        {
            RadBulletGraphBase.SetOrientation(this, Orientation.Horizontal);
        }
        #endregion

        #region Methods

        protected override int CalculateIntervalCount()
        {
            // Convert.ToInt32 rounds to the nearest integer, halves to even. A width of 300 gives
            // 7.5 and so 8 intervals, and any width up to 20 gives 0.
            return Convert.ToInt32(this.ActualWidth/minTickSize);
        }

        #region OnInitialized

        /// <summary> Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.
        /// </summary>
        [Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(RadHorizontalBulletGraph));
        }

        #endregion

        #endregion
    }
}
