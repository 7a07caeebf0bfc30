using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Represents the <see cref="GraphicNumberPosition"/> which displays strings using hexagonal seven segments.
    /// </summary>
    public class HexagonalNumberPosition : GraphicNumberPosition
    {
        /// <summary>
        /// Initializes static members of the <see cref="HexagonalNumberPosition"/> class.
        /// </summary>
        static HexagonalNumberPosition()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(HexagonalNumberPosition), new FrameworkPropertyMetadata(typeof(HexagonalNumberPosition)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HexagonalNumberPosition"/> class.
        /// </summary>
        public HexagonalNumberPosition()
        {
            // The string names the template family the selector uses for every content value.
            Selector = new NumberTemplateSelector(this, "HexagonalSevenSegs");
        }
    }
}
