namespace Telerik.Windows.Controls.TreeMap
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Represents a <see cref="Brush"/> for a given range.
    /// </summary>
    public sealed class RangeBrush : DependencyObject
    {
        /// <summary>
        /// Identifies the <see cref="From"/> property.
        /// </summary>
        public static readonly DependencyProperty FromProperty =
            DependencyProperty.Register("From", typeof(double), typeof(RangeBrush), new PropertyMetadata(0.0));

        /// <summary>
        /// Identifies the <see cref="To"/> property.
        /// </summary>
        public static readonly DependencyProperty ToProperty =
            DependencyProperty.Register("To", typeof(double), typeof(RangeBrush), new PropertyMetadata(0.0));

        /// <summary>
        /// Identifies the <see cref="Brush"/> property.
        /// </summary>
        public static readonly DependencyProperty BrushProperty =
            DependencyProperty.Register("Brush", typeof(Brush), typeof(RangeBrush), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the lower boundary value.
        /// </summary>
        [Description("Gets or sets the lower boundary value.")]
        public double From
        {
            get { return (double)this.GetValue(FromProperty); }
            set { this.SetValue(FromProperty, value); }
        }

        /// <summary>
        /// Gets or sets the upper boundary value.
        /// </summary>
        [Description("Gets or sets the upper boundary value.")]
        public double To
        {
            get { return (double)this.GetValue(ToProperty); }
            set { this.SetValue(ToProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="Brush"/>.
        /// </summary>
        [Description("Gets or sets the brush.")]
        public Brush Brush
        {
            get { return (Brush)this.GetValue(BrushProperty); }
            set { this.SetValue(BrushProperty, value); }
        }
    }
}
