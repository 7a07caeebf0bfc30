/*
 * Colors tree-map items by fading a start color toward white according to where each item's value
 * lies in the range its parent reports through ChildrenDataRange. Apply relies on Prepare having
 * run for the same item. Prepare copies that range into DataMinimum and DataMaximum and copies the
 * parent's solid brush color into parentColor. SelectBrush turns the value into a position in that
 * range, picks the start color, and has Desaturate lower saturation and raise brightness through
 * ColorHSB.
 */
namespace Telerik.Windows.Controls.TreeMap
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Represents a color mapping that uses base color as its source.
    /// </summary>
    public sealed class DesaturationColorizer : ColorMapping
    {
        /// <summary>
        /// Identifies the <see cref="ParentSourceColorPropertyName"/> property.
        /// </summary>
        public static readonly DependencyProperty ParentSourceColorPropertyNameProperty =
            DependencyProperty.Register("ParentSourceColorNameProperty", typeof(string), typeof(DesaturationColorizer), new PropertyMetadata(OnParentSourceColorNamePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="StartColor"/> property.
        /// </summary>
        public static readonly DependencyProperty StartColorProperty =
            DependencyProperty.Register("StartColor", typeof(Color), typeof(DesaturationColorizer), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="From"/> property.
        /// </summary>
        public static readonly DependencyProperty FromProperty =
            DependencyProperty.Register("From", typeof(double), typeof(DesaturationColorizer), new PropertyMetadata(1.0));

        /// <summary>
        /// Identifies the <see cref="To"/> property.
        /// </summary>
        public static readonly DependencyProperty ToProperty =
            DependencyProperty.Register("To", typeof(double), typeof(DesaturationColorizer), new PropertyMetadata(0.0));

        /// <summary>
        /// Keeps its value from one item to the next. Prepare overwrites it only when a parent
        /// exists and its source property holds a SolidColorBrush; otherwise the previous item's
        /// color, or the default Color, remains.
        /// </summary>
        private Color parentColor;

        /// <summary>
        /// Initializes a new instance of the <see cref="DesaturationColorizer"/> class.
        /// </summary>
        public DesaturationColorizer()
        {
            // Assigning the name fires OnParentSourceColorNamePropertyChanged, which resolves
            // ParentSourceColorProperty before Prepare first reads it.
            this.ParentSourceColorPropertyName = "Background";
        }

        /// <summary>
        /// Gets or sets the property on the parent that specifies the StartColor.
        /// </summary>
        [Description("Gets or sets the property on the parent that specifies the StartColor.")]
        public string ParentSourceColorPropertyName
        {
            get { return (string)this.GetValue(ParentSourceColorPropertyNameProperty); }
            set { this.SetValue(ParentSourceColorPropertyNameProperty, value); }
        }

        /// <summary>
        /// Gets or sets the start color.
        /// </summary>
        [Description("Gets or sets the start color.")]
        public Color StartColor
        {
            get { return (Color)this.GetValue(StartColorProperty); }
            set { this.SetValue(StartColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets from.
        /// </summary>
        [Description("Gets or sets from.")]
        public double From
        {
            get { return (double)this.GetValue(FromProperty); }
            set { this.SetValue(FromProperty, value); }
        }

        /// <summary>
        /// Gets or sets to.
        /// </summary>
        [Description("Gets or sets to.")]
        public double To
        {
            get { return (double)this.GetValue(ToProperty); }
            set { this.SetValue(ToProperty, value); }
        }

        internal double DataMinimum { get; set; }

        internal double DataMaximum { get; set; }

        private DependencyProperty ParentSourceColorProperty { get; set; }

        /// <summary>
        /// Checks if the specified <see cref="Brush"/> is within the range.
        /// </summary>
        /// <param name="value">The source Brush to check.</param>
        /// <returns>The selected brush.</returns>
        public Brush SelectBrush(double value)
        {
            double profileRatio = 1.0;
            // Equal bounds would divide by zero, so in that case every value counts as the top of
            // the range. For a range of 10 to 30, the value 15 gives (15 − 10) / 20 = 0.25. Values
            // outside the range give ratios below 0 or above 1, and these are not clamped.
            if (this.DataMinimum != this.DataMaximum)
            {
                profileRatio = (value - this.DataMinimum) / (this.DataMaximum - this.DataMinimum);
            }

            Color startColor = this.SelectStartColor();

            Color color = this.Desaturate(startColor, profileRatio);

            return new SolidColorBrush(color);
        }

        internal override void Apply(RadTreeMapItem item)
        {
            if (item == null || this.TargetProperty == null)
            {
                return;
            }

            double value = item.Value;
            Brush brush = this.SelectBrush(value);

            item.SetValue(this.TargetProperty, brush);
        }

        internal override void Prepare(RadTreeMapItem item)
        {
            var container = item.ParentOfType<RadTreeMapItem>();
            if (container != null)
            {
                this.DataMinimum = container.ChildrenDataRange.Start;
                this.DataMaximum = container.ChildrenDataRange.End;

                var brush = container.GetValue(this.ParentSourceColorProperty) as SolidColorBrush;
                if (brush != null)
                {
                    this.parentColor = brush.Color;
                }
            }
        }

        private static void OnParentSourceColorNamePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var colorizer = sender as DesaturationColorizer;
            var propertyName = e.NewValue as string;
            // DependencyPropertyConverter turns the name string into a DependencyProperty, which
            // Prepare uses as the key when reading the parent's brush.
            colorizer.ParentSourceColorProperty = new DependencyPropertyConverter().ConvertFrom(propertyName) as DependencyProperty;
        }

        private Color SelectStartColor()
        {
            Color color = this.parentColor;

            // When StartColor has a local value, it takes precedence over the color read from the
            // parent.
            if (this.IsLocalValueSet(StartColorProperty))
            {
                color = this.StartColor;
            }

            return color;
        }

        private Color Desaturate(Color startColor, double ratio)
        {
            // Maps the 0-to-1 position onto the span from To to From. With the defaults From 1 and
            // To 0, the ratio passes through unchanged. With From 0.8 and To 0.2, the ratio 0.25
            // becomes 0.2 + 0.25 × 0.6 = 0.35.
            ratio = this.To + (ratio * (this.From - this.To));

            ColorHSB startHsb = new ColorHSB(startColor);
            // A ratio of 1 keeps the start color, and a ratio of 0 gives saturation 0 and
            // brightness 1, which is white. For example, S = 1 and B = 0.6 at ratio 0.25 become S
            // = 0.25 and B = 1 − 0.4 × 0.25 = 0.9.
            startHsb.S *= ratio;
            startHsb.B = 1 - ((1 - startHsb.B) * ratio);

            // The implicit conversion to Color runs the HSB-to-RGB conversion on the adjusted
            // values.
            return startHsb;
        }
    }
}
