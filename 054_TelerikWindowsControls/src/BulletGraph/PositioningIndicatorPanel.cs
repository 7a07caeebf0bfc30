using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.BulletGraph
{
    public class PositioningIndicatorPanel : PositioningPanel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:PositioningIndicatorPanel"/> class.
        /// </summary>
        public PositioningIndicatorPanel()
        {
        }

        /// <summary>
        /// The indicator's value is taken from its DataContext, which must hold a boxed double;
        /// anything else throws on the cast.
        /// </summary>
        protected override double GetMeasureValue(FrameworkElement child)
        {
            return (double)child.DataContext;
        }
    }
}
