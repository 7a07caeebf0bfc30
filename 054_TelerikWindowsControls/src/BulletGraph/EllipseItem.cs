/*
 * Sizes an element from its available space: the dimension across the scale is LengthPercent of
 * what is available, and the other dimension is that value times WidthHeightRatio. Changes to
 * either factor invalidate the arrange pass of the nearest ancestor Panel rather than the
 * element's own measure.
 */
namespace Telerik.Windows.Controls.BulletGraph
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;

    public class EllipseItem : DynamicLengthControlBase
   {
        #region .ctors and Fields
        /// <summary>
        /// Identifies the <see cref="WidthHeightRatio"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty WidthHeightRatioProperty =
            DependencyProperty.Register("WidthHeightRatio", typeof(double), typeof(EllipseItem),
            new PropertyMetadata(
                WidthHeightRatioChanged));


        static EllipseItem()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EllipseItem), new FrameworkPropertyMetadata(typeof(EllipseItem)));
        }

        public EllipseItem()
        {
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the width height ratio
        /// </summary>
        [Description("Gets or sets the width height ratio")]
        public double WidthHeightRatio
        {
            get
            {
                return (double)this.GetValue(WidthHeightRatioProperty);
            }

            set
            {
                this.SetValue(WidthHeightRatioProperty, value);
            }
        }

        #endregion


        #region Protected methods

        protected override Size MeasureOverride(Size availableSize)
        {
            Size result = new Size();

            if (RadBulletGraphBase.GetOrientation(this) == Orientation.Horizontal)
            {
                // Unbounded space counts as 0. Example: available height 30, LengthPercent 0.5 and
                // ratio 2 give a size 15 high and 30 wide.
                result.Height = (double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height) * this.LengthPercent;
                result.Width = result.Height * this.WidthHeightRatio;
            }
            else
            {
                result.Width = (double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width) * this.LengthPercent;
                // In vertical layout the ratio multiplies the width to give the height.
                result.Height = result.Width * this.WidthHeightRatio;
            }

            return result;
        }

        #region OnInitialized

        /// <summary> Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.
        /// </summary>
        [Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(EllipseItem));
        }

        #endregion

        protected override void OnLengthPercentChanged()
        {
            this.InvalidatePanel();
        }

        #endregion

        private static void WidthHeightRatioChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered on EllipseItem, so sender is an EllipseItem.
            EllipseItem target = sender as EllipseItem;
            target.InvalidatePanel();
        }

        private void InvalidatePanel()
        {
            // Without a Panel ancestor nothing is invalidated.
            Panel panel = this.GetVisualParent<Panel>();
            if (panel != null)
            {
                panel.InvalidateArrange();
            }
        }
    }
}
