namespace Telerik.Windows.Controls.TreeMap
{
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Media;

    /// <summary>
    /// Represents a color mapping based on list of <see cref="Brush"/>es.
    /// </summary>
    [ContentProperty("Brushes")]
    public sealed class PaletteColorizer : ColorMapping
    {
        /// <summary>
        /// Identifies the <see cref="Brushes"/> property.
        /// </summary>
        public static readonly DependencyProperty BrushesProperty =
            DependencyProperty.Register("Brushes", typeof(PaletteBrushes), typeof(PaletteColorizer), new PropertyMetadata(OnBrushesChanged));

        /// <summary>
        /// Position of the next brush. It is shared across every item this colorizer is applied to,
        /// so tiles take the colours in order.
        /// </summary>
        private int brushIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="PaletteColorizer"/> class.
        /// </summary>
        public PaletteColorizer()
        {
            this.Brushes = new PaletteBrushes();
        }

        /// <summary>
        /// Gets or sets the brushes.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the brushes.")]
        public PaletteBrushes Brushes
        {
            get { return (PaletteBrushes)this.GetValue(BrushesProperty); }
            set { this.SetValue(BrushesProperty, value); }
        }

        /// <summary>
        /// Selects a <see cref="Brush"/> from Brushes.
        /// </summary>
        /// <returns>The selected brush.</returns>
        public Brush SelectBrush()
        {
            // An empty Brushes collection throws here. The index wraps to 0 after the last brush,
            // for example with 3 brushes the order is 0, 1, 2, 0.
            Brush toReturn = this.Brushes[this.brushIndex];
            this.brushIndex++;

            if (this.brushIndex == this.Brushes.Count)
            {
                this.Reset();
            }

            return toReturn;
        }

        /// <summary>
        /// Resets the index of the brush that will be returned next.
        /// </summary>
        public void Reset()
        {
            this.brushIndex = 0;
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
        /// A new collection starts from its first brush.
        /// </summary>
        private static void OnBrushesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as PaletteColorizer).Reset();
        }
    }
}
