using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows;

namespace Telerik.Windows.Controls.BulletGraph
{
    /// <summary>
    /// Provides a base class for a dynamic <see cref="System.Windows.Controls.Control" />.
    /// </summary>
    public abstract class DynamicLengthControlBase : Control
    {
        /// <summary>
        /// Identifies the <see cref="LengthPercent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LengthPercentProperty =
            DependencyProperty.Register("LengthPercent", typeof(double), typeof(DynamicLengthControlBase), new PropertyMetadata(LengthPercentChanged));

        /// <summary>
        /// Gets or sets the Length percent
        /// </summary>
        /// <value>
        /// The percent from host length
        /// </value>
        [Description("Gets or sets the Length percent")]
        public double LengthPercent
        {
            // The value is stored as given; no range check is made here.
            get { return (double)this.GetValue(LengthPercentProperty); }
            set { this.SetValue(LengthPercentProperty, value); }
        }

        /// <summary>
        /// Called when the lenght percent changed.
        /// </summary>
        protected virtual void OnLengthPercentChanged()
        {
            //Nothing to do - Derived class should implement if needed
        }

        /// <summary>
        /// The callback runs on every change of LengthPercent, and derived classes react through
        /// the virtual method.
        /// </summary>
        private static void LengthPercentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as DynamicLengthControlBase).OnLengthPercentChanged();
        }
    }
}
