/*
 * Holds a KML line's width and colour. The defaults are width 1 and opaque white, and the XElement
 * constructor overrides them only with values KmlReader finds.
 */
using System.Windows.Media;
using System.Xml.Linq;

namespace Telerik.Windows.Controls.Map
{
  public class LineStyle
  {
    public LineStyle()
    {
      this.Width = 1;
      this.Color = Color.FromArgb(255, 255, 255, 255);
    }

    public LineStyle(XElement lineStyle)
      : this()
    {
      this.Width = KmlReader.GetDouble(lineStyle, "width", 1);

      var color = KmlReader.GetColor(lineStyle, "color");
      if (color != null)
      {
        this.Color = color.Value;
      }
    }

    public Color Color
    {
      get;
      set;
    }

    public double Width
    {
      get;
      set;
    }
  }
}
