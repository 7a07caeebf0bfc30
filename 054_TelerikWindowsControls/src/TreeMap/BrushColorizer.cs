namespace Telerik.Windows.Controls.TreeMap
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Sets the <see cref="Brush"/> of an item's property to a certain <see cref="Brush"/>.
    /// </summary>
    public sealed class BrushColorizer : ColorMapping
    {
        /// <summary>
        /// Identifies the <see cref="Brush"/> property.
        /// </summary>
        public static readonly DependencyProperty BrushProperty =
            DependencyProperty.Register("Brush", typeof(Brush), typeof(BrushColorizer), new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="ParentSourceBrushPropertyName"/> property.
        /// </summary>
        public static readonly DependencyProperty ParentSourceBrushPropertyProperty =
            DependencyProperty.Register("ParentSourceBrushProperty", typeof(string), typeof(BrushColorizer), new PropertyMetadata(OnParentSourceBrushPropertyChanged));
        
        /// <summary>
        /// Holds the brush read from the parent of the item being prepared; it is null when
        /// that parent is missing or has no brush.
        /// </summary>
        private Brush parentBrush;

        /// <summary>
        /// Initializes a new instance of the <see cref="BrushColorizer"/> class.
        /// </summary>
        public BrushColorizer()
        {
            // Setting the name runs the change callback, which resolves the name to
            // ParentSourceBrushProperty. Without it, Prepare would read a null property.
            this.ParentSourceBrushPropertyName = "Background";
        }

        /// <summary>
        /// Gets or sets the color.
        /// </summary>
        [Description("Gets or sets the color.")]
        public Brush Brush
        {
            get { return (Brush)this.GetValue(BrushProperty); }
            set { this.SetValue(BrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the property on the parent that specifies the <see cref="Brush"/>
        /// </summary>
        [Description("Gets or sets the property on the parent that specifies the Brush")]
        public string ParentSourceBrushPropertyName
        {
            get { return (string)this.GetValue(ParentSourceBrushPropertyProperty); }
            set { this.SetValue(ParentSourceBrushPropertyProperty, value); }
        }

        private DependencyProperty ParentSourceBrushProperty { get; set; }

        /// <summary>
        /// Returns the <see cref="Brush"/> that will be set.
        /// </summary>
        /// <returns>The selected brush.</returns>
        public Brush SelectBrush()
        {
            // A locally set Brush takes precedence; otherwise the brush inherited from the parent
            // is used, which may be null before any Prepare call.
            Brush actualBrush = this.parentBrush;
            if (this.IsLocalValueSet(BrushProperty))
            {
                actualBrush = this.Brush;
            }

            return actualBrush;
        }

        internal override void Prepare(RadTreeMapItem item)
        {
            base.Prepare(item);

            this.parentBrush = null;
            var container = item.ParentOfType<RadTreeMapItem>();
            if (container != null)
            {
                var brush = container.GetValue(this.ParentSourceBrushProperty) as Brush;
                if (brush != null)
                {
                    this.parentBrush = brush;
                }
            }
        }

        internal override void Apply(RadTreeMapItem item)
        {
            if (item == null || this.TargetProperty == null)
            {
                return;
            }
            
            Brush brush = this.SelectBrush();

            item.SetValue(this.TargetProperty, brush);
        }

        /// <summary>
        /// The name is turned into a DependencyProperty; when it cannot be resolved, the property
        /// becomes null.
        /// </summary>
        private static void OnParentSourceBrushPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var colorizer = sender as BrushColorizer;
            var propertyName = e.NewValue as string;
            colorizer.ParentSourceBrushProperty = new DependencyPropertyConverter().ConvertFrom(propertyName) as DependencyProperty;
        }
    }
}
