/*
 * Defines a number position that picks its character templates through a selector built from this
 * position and the "SevenSegs" key.
 */
using System.Windows;

namespace Telerik.Windows.Controls.Gauge
{
    public class SevenSegsNumberPosition : GraphicNumberPosition
    {
        static SevenSegsNumberPosition()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SevenSegsNumberPosition), new FrameworkPropertyMetadata(typeof(SevenSegsNumberPosition)));
        }

        public SevenSegsNumberPosition()
        {
            this.Selector = new NumberTemplateSelector(this, "SevenSegs");
        }
    }
}
