/*
 * Holds a KML polygon's colour and its fill and outline flags. By default the colour has alpha
 * 127, about half opaque, and both flags are on. The XElement constructor replaces the colour only
 * when KmlReader finds one, and reads fill and outline with true as the default.
 */
using System.Windows.Media;
using System.Xml.Linq;

namespace Telerik.Windows.Controls.Map
{
    public class PolyStyle
    {
        public PolyStyle()
        {
            this.Color = Color.FromArgb(127, 95, 127, 127);
            this.Fill = true;
            this.Outline = true;
        }

        public PolyStyle(XElement polyStyle) : this()
        {
            Color? color = KmlReader.GetColor(polyStyle, "color");
            if (color != null)
            {
                this.Color = color.Value;
            }

            this.Fill = KmlReader.GetBoolean(polyStyle, "fill", true);
            this.Outline = KmlReader.GetBoolean(polyStyle, "outline", true);
        }

        public Color Color
        {
            get;
            set;
        }

        public bool Fill
        {
            get;
            set;
        }

        public bool Outline
        {
            get;
            set;
        }
    }
}
