using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Automation.Peers;
using Telerik.Windows.Data;
using Telerik.Windows.Automation.Peers;

namespace Telerik.Windows.Controls.BulletGraph
{
    /// <summary>
    /// Represents comparative measure control.
    /// </summary>
    public class ComparativeMeasure : MeasureBaseControl
    {
        internal const string ThicknessPropertyName = "Thickness";

        /// <summary>
        /// Initializes the <see cref="ComparativeMeasure" /> class.
        /// </summary>
        static ComparativeMeasure()
        {
            // Registered in the static constructor, so the fields declared below are assigned
            // before the first instance exists.
            ComparativeMeasure.ThicknessProperty = DependencyProperty.Register(ThicknessPropertyName,
                typeof(double), typeof(ComparativeMeasure), new PropertyMetadata());

            ComparativeMeasure.LengthPercentProperty = DependencyProperty.Register("LengthPercent",
                typeof(double), typeof(ComparativeMeasure), new PropertyMetadata(LengthPercentChanged));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ComparativeMeasure), new FrameworkPropertyMetadata(typeof(ComparativeMeasure)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComparativeMeasure" /> class.
        /// </summary>
        public ComparativeMeasure()
        {
        }

        /// <summary>
        /// Gets or sets the Thickness.
        /// </summary>
        /// <value>
        /// The Thickness.
        /// </value>
        [System.ComponentModel.Description("Gets or sets the Thickness")]
        public double Thickness
        {
            get { return (double)this.GetValue(ComparativeMeasure.ThicknessProperty); }
            set { this.SetValue(ComparativeMeasure.ThicknessProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Length percent.
        /// </summary>
        /// <value>
        /// The Length percent.
        /// </value>
        [System.ComponentModel.Description("Gets or sets the Length percent")]
        public double LengthPercent
        {
            get { return (double)this.GetValue(ComparativeMeasure.LengthPercentProperty); }
            set { this.SetValue(ComparativeMeasure.LengthPercentProperty, value); }
        }

        /// <summary>
        /// Returns null when any required input is missing, so callers can skip measures that are
        /// not fully configured.
        /// </summary>
        internal static ComparativeMeasure Create(AutoRange range,
            double value, double thickness, Brush brush)
        {
            if (double.IsNaN(value) ||
                double.IsNaN(thickness) ||
                null == brush)
            {
                return null;
            }

            var result = new ComparativeMeasure()
            {
                Value = value,
                Thickness = thickness,
                Brush = brush,
            };
            ((IRequireRange)result).Range = range;
            return result;
        }

        /// <summary>
        /// Called when this instance gets or sets the Length percent.
        /// </summary>
        protected virtual void OnLengthPercentChanged()
        {
        }

        /// <summary>
        /// Provides the behavior for the Measure pass of layout.
        /// </summary>
        /// <param name="availableSize">The available size that was given by the parent layout system.</param>
        /// <returns>The size that this object determines it needs during layout, based on its calculations of child object allocated sizes.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // The length runs across the bar and the thickness runs along the value axis. For
            // example, horizontal with a height of 40 and LengthPercent 0.5 gives a size of
            // Thickness × 20.
            var desiredOpacityMask = new Size();
            if (RadBulletGraphBase.GetOrientation(this) == Orientation.Horizontal)
            {
                // An unbounded height is treated as 0, because infinity times a fraction is not a
                // valid desired size.
                desiredOpacityMask.Height = (double.IsInfinity(availableSize.Height) ? 0 : availableSize.Height) * this.LengthPercent;
                desiredOpacityMask.Width = this.Thickness;
            }
            else
            {
                desiredOpacityMask.Height = this.Thickness;
                // An unbounded width is treated as 0, as in the horizontal case.
                desiredOpacityMask.Width = (double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width) * this.LengthPercent;
            }
            return desiredOpacityMask;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized" /> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized" /> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="RoutedEventArgs" /> that contains the event data.</param>
        [System.ComponentModel.Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(ComparativeMeasure));
        }

        /// <summary>
        /// When overridden in a derived class, returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer"/> subclass to return when the system requests automation information.
        /// </summary>
        /// <returns>
        /// The class-specific subclass that is returned by <see cref="M:System.Windows.UIElement.OnCreateAutomationPeer"/>.
        /// </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ComparativeMeasureAutomationPeer(this);
        }

        private static void LengthPercentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as ComparativeMeasure).OnLengthPercentChanged();
        }

        /// <summary>
        /// Identifies the <see cref="Thickness" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ThicknessProperty;

        /// <summary>
        /// Identifies the <see cref="LengthPercent" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty LengthPercentProperty;
    }
}
