namespace Telerik.Windows.Controls.Gauge
{
    using System.Windows;

    /// <summary>
    /// Represents a scale indicator with needle style.
    /// </summary>
    public class Needle : InteractiveIndicator
    {
        /// <summary>
        /// Identifies the <see cref="TailHeight"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty TailHeightProperty;

        /// <summary>
        /// Initializes static members of the <see cref="Needle" /> class.
        /// </summary>
        static Needle()
        {
            TailHeightProperty =
                DependencyProperty.Register("TailHeight", typeof(double), typeof(Needle), new PropertyMetadata(0.0));

            // Lets the theme supply the default template for Needle instead of the base class
            // template.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Needle),
                                                    new FrameworkPropertyMetadata(typeof(Needle)));
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Needle"/> class.
        /// </summary>
        public Needle()
        {
            // Needles turn with the value on a radial scale unless RotationMode is changed.
            RadialScale.SetRotationMode(this, RotationMode.Automatic);
        }

        /// <summary>
        /// Gets or sets the tail height.
        /// </summary>
        /// <value>The tail height.</value>
        public double TailHeight
        {
            get
            {
                return (double)this.GetValue(TailHeightProperty);
            }

            set
            {
                this.SetValue(TailHeightProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the radius.
        /// </summary>
        /// <value>The radius.</value>
        internal double Radius
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the tail.
        /// </summary>
        /// <value>The tail.</value>
        internal double Tail
        {
            get;
            set;
        }

        /// <summary>
        /// Resizes the needle.
        /// </summary>
        internal void Resize()
        {
            RadialScale scale = ScaleObject.GetOwner(this) as RadialScale;
            if (scale != null)
            {
                // Before the scale has laid out cells, the height stays unchanged.
                if (!scale.CellSize.IsEmpty)
                {
                    this.Radius = scale.GetNeedleRadius(ScaleObject.GetLocation(this), ScaleObject.GetOffset(this), this.Value);
                    // TailHeight is a fraction of the cell height; for example 0.1 of a 200-pixel
                    // cell gives a 20-pixel tail.
                    this.Tail = scale.CellSize.Height * this.TailHeight;

                    double height = this.Radius + this.Tail;
                    // Height is set only when it changes, so no extra layout pass starts.
                    if (this.Height != height)
                    {
                        this.Height = height;
                    }
                }
            }
        }
    }
}
