namespace Telerik.Windows.Controls.TreeMap
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Media;

    /// <summary>
    /// Represents and gradient based color mapping base class.
    /// </summary>
    [ContentProperty("GradientStops")]
    public abstract class GradientColorizerBase : RangeColorizerBase
    {
        /// <summary>
        /// Identifies the <see cref="GradientStops"/> property.
        /// </summary>
        public static readonly DependencyProperty GradientStopsProperty =
            DependencyProperty.Register("GradientStops", typeof(GradientStopCollection), typeof(GradientColorizerBase), new PropertyMetadata(null));

        /// <summary>
        /// Starts with an empty stop collection. First and Last throw on an empty collection once a
        /// value reaches a range bound.
        /// </summary>
        internal GradientColorizerBase()
        {
            this.GradientStops = new GradientStopCollection();
        }

        /// <summary>
        /// Gets or sets the gradient stops.
        /// </summary>
        [Description("Gets or sets the gradient stops.")]
        public GradientStopCollection GradientStops
        {
            get { return (GradientStopCollection)this.GetValue(GradientStopsProperty); }
            set { this.SetValue(GradientStopsProperty, value); }
        }
    }
}
