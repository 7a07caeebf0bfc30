namespace Telerik.Windows.Controls.Sparklines
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Defines the data point used when assigning <see cref="ItemStyle"/> to the <see cref="Telerik.Windows.Controls.Sparkline.RadSparkline.Indicators"/>
    /// and <see cref="Telerik.Windows.Controls.Sparkline.RadSparkline.Markers"/>.
    /// </summary>
    public abstract class VisualDataPoint : SparkDataPoint
    {
        /// <summary>
        /// Property names raised on change so that bound containers and the indicator sync can
        /// follow these values.
        /// </summary>
        internal const string VisibilityPropertyName = "Visibility";
        internal const string BrushPropertyName = "Brush";
        internal const string StylePropertyName = "Style";

        private Visibility visibility;
        private Brush brush;
        private Style style;

        /// <summary>
        /// Gets or sets the visibility of the visual item.
        /// </summary>
        /// <value>The visibility of the visual item.</value>
        public Visibility Visibility
        {
            get
            {
                return this.visibility;
            }

            set
            {
                // Each setter raises a change notice only when the value actually differs.
                if (this.visibility != value)
                {
                    this.visibility = value;
                    this.OnPropertyChanged(VisibilityPropertyName);
                }
            }
        }

        /// <summary>
        /// Gets or sets the brush of the visual item.
        /// </summary>
        /// <value>The brush of the visual item.</value>
        public Brush Brush
        {
            get
            {
                return this.brush;
            }

            set
            {
                // Brush is compared by reference, so an equal but separate brush still raises the
                // notice.
                if (this.brush != value)
                {
                    this.brush = value;
                    this.OnPropertyChanged(BrushPropertyName);
                }
            }
        }

        /// <summary>
        /// Gets or sets the style of the visual item.
        /// </summary>
        /// <value>The style of the visual item.</value>
        public Style Style
        {
            get
            {
                return this.style;
            }

            set
            {
                if (this.style != value)
                {
                    this.style = value;
                    this.OnPropertyChanged(StylePropertyName);
                }
            }
        }

        internal SparklineItemType Type
        {
            get;
            set;
        }
    }
}
