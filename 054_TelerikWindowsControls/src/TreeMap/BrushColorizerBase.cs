namespace Telerik.Windows.Controls.TreeMap
{
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Media;

    /// <summary>
    /// Represents a color mapping based on a range of values.
    /// </summary>
    [ContentProperty("Brushes")]
    public abstract class BrushColorizerBase : RangeColorizerBase
    {
        /// <summary>
        /// Identifies the <see cref="Brushes"/> property.
        /// </summary>
        public static readonly DependencyProperty BrushesProperty =
            DependencyProperty.Register("Brushes", typeof(RangeBrushCollection), typeof(BrushColorizerBase), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="DefaultBrush"/> property.
        /// </summary>
        public static readonly DependencyProperty DefaultBrushProperty =
            DependencyProperty.Register("DefaultBrush", typeof(Brush), typeof(BrushColorizerBase), new PropertyMetadata(null));

        /// <summary>
        /// Every instance starts with an empty brush list and a transparent default brush, so
        /// selection never hands back a null default unless DefaultBrush is cleared on purpose.
        /// </summary>
        internal BrushColorizerBase()
        {
            this.Brushes = new RangeBrushCollection();
            this.DefaultBrush = new SolidColorBrush(Colors.Transparent);
        }

        /// <summary>
        /// Gets or sets the brushes.
        /// </summary>
        [Description("Gets or sets the brushes.")]
        public RangeBrushCollection Brushes
        {
            get { return (RangeBrushCollection)this.GetValue(BrushesProperty); }
            set { this.SetValue(BrushesProperty, value); }
        }

        /// <summary>
        /// Gets or sets the default brush.
        /// </summary>
        [Description("Gets or sets the default brush.")]
        public Brush DefaultBrush
        {
            get { return (Brush)this.GetValue(DefaultBrushProperty); }
            set { this.SetValue(DefaultBrushProperty, value); }
        }
    }
}
