/*
 * Draws a bar whose thickness across the scale is a fraction of its own size. The fraction is
 * LengthPercent from the base class, and the leftover space is exposed as DynamicMargin, split
 * evenly on both sides of the bar. The margin is recomputed on every resize and every
 * LengthPercent change. Which pair of sides it uses depends on the Orientation value read through
 * RadBulletGraphBase.
 */
namespace Telerik.Windows.Controls.BulletGraph
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Represents an implementation of a <see cref="DynamicLengthControlBase" />.
    /// </summary>
    public class BarItem : DynamicLengthControlBase
    {
        #region .ctors and Fields

        /// <summary>
        /// Identifies the <see cref="BarItem.DynamicMargin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DynamicMarginProperty =
            DependencyProperty.Register("DynamicMargin", typeof(Thickness), typeof(BarItem),
            new PropertyMetadata());

        /// <summary>
        /// Makes WPF look up the theme style keyed by BarItem rather than by the base type.
        /// </summary>
        static BarItem()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BarItem), new FrameworkPropertyMetadata(typeof(BarItem)));
        }

        public BarItem()
        {
            // Starts from a zero margin so the property has a value before the first size change
            // triggers a calculation.
            this.DynamicMargin = new Thickness();
            this.SizeChanged += new SizeChangedEventHandler(OnSizeChanged);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the dynamic margin.
        /// </summary>
         public Thickness DynamicMargin
        {
            get
            {
                return (Thickness)this.GetValue(DynamicMarginProperty);
            }

            // The setter is private, so CalculateDynamicMargin is the only writer.
            private set
            {
                this.SetValue(DynamicMarginProperty, value);
            }
        }

        #endregion

        #region Protected methods

        #region OnInitialized

        /// <summary> Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.
        /// </summary>
        [System.ComponentModel.Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(BarItem));
        }

        #endregion

        protected override void OnLengthPercentChanged()
        {
            this.CalculateDynamicMargin();
        }

        #endregion

        #region Private methods

        private void CalculateDynamicMargin()
        {
            Thickness result = new Thickness();

            // Horizontal bars shrink in height and vertical bars in width; the other pair of sides
            // stays 0.
            if (RadBulletGraphBase.GetOrientation(this) == Orientation.Horizontal)
            {
                // Example: ActualHeight 20 and LengthPercent 0.4 give (20 - 8) / 2 = 6 above and
                // below, leaving an 8-pixel band centred in the element.
                result.Top = result.Bottom = (this.ActualHeight - this.LengthPercent * this.ActualHeight) / 2;

            }
            else
            {
                result.Left = result.Right = (this.ActualWidth - this.LengthPercent * this.ActualWidth) / 2;
            }

            this.DynamicMargin = result;
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.CalculateDynamicMargin();
        }

        #endregion
    }
}
