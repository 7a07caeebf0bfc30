namespace Telerik.Windows.Controls.BulletGraph
{
    using System.Windows;

    /// <summary>
    /// Represents an implementation of a <see cref="LabelTickBase"/>.
    /// </summary>
    public class VerticalLabelTick : LabelTickBase
    {
        #region .ctors and Fields
        static VerticalLabelTick()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(VerticalLabelTick), new FrameworkPropertyMetadata(typeof(VerticalLabelTick)));
        }

        public VerticalLabelTick()
        {
        }

        #endregion

        #region Internal methods
        /// <summary>
        /// Horizontal label ticks on a vertical axis use the height as tick thickness.
        /// </summary>
        internal override double GetTickThicknessOverride(Size size)
        {
            return size.Height;
        }
        #endregion

        #region OnInitialized

        /// <summary> Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.
        /// </summary>
        [System.ComponentModel.Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(VerticalLabelTick));
        }

        #endregion
    }
}
