/*
 * Hosts the comparative measures of a bullet graph and refreshes its panel whenever the shared
 * range changes; the rest of its behaviour comes from BulletGraphContainerBase.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Telerik.Windows.Controls.BulletGraph
{
    public class ComparativeMeasuresContainer : BulletGraphContainerBase
    {
        #region ctors
        static ComparativeMeasuresContainer()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ComparativeMeasuresContainer), new FrameworkPropertyMetadata(typeof(ComparativeMeasuresContainer)));
        }

        public ComparativeMeasuresContainer()
        {
        }
        #endregion 

        #region Protected methods

        protected override void OnRangeChanged()
        {
            base.OnRangeChanged();
            // The base handler runs first, then UpdatePanel re-lays the children, so every range
            // change also refreshes the layout.
            UpdatePanel();
        }

        #region OnInitialized

        /// <summary> Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.
        /// </summary>
        [Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // StyleManager receives this type as the default style key once initialization is
            // done, matching the key set in the static constructor.
            StyleManager.SetDefaultStyleKey(this, typeof(ComparativeMeasuresContainer));
        }

        #endregion

        #endregion
    }
}
