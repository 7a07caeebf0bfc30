using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    /// <summary>
    /// Defines the painting properties that are used to outline shapes or lines.
    /// </summary>
    public class Pen : DependencyObject
    {
        /// <summary>
        /// Identifies the <see cref="Brush"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BrushProperty =
            DependencyProperty.Register("Brush", typeof(Brush), typeof(Pen), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Thickness"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ThicknessProperty =
            DependencyProperty.Register("Thickness", typeof(Thickness), typeof(Pen), new PropertyMetadata(new Thickness(1)));

        /// <summary>
        /// Gets or sets the <see cref="Brush"/>.
        /// </summary>
        public Brush Brush
        {
            get { return (Brush)this.GetValue(BrushProperty); }
            set { this.SetValue(BrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the thickness.
        /// </summary>
        public Thickness Thickness
        {
            get { return (Thickness)this.GetValue(ThicknessProperty); }
            set { this.SetValue(ThicknessProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pen"/> class.
        /// </summary>
        public Pen()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pen"/> class.
        /// </summary>
        /// <param name="brush">The brush.</param>
        /// <param name="uniformLength">The uniform length.</param>
        public Pen(Brush brush, double uniformLength)
            : this(brush, new Thickness(uniformLength))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Pen"/> class.
        /// </summary>
        /// <param name="brush">The brush.</param>
        /// <param name="thickness">The thickness.</param>
        public Pen(Brush brush, Thickness thickness)
        {
            this.Brush = brush;
            this.Thickness = thickness;
        }
    }
}
