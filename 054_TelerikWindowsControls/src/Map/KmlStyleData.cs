/*
 * Reads a KML Style element into the four sub-styles a placemark uses. Icon and balloon styles are
 * null when their elements are missing, while line and polygon styles always get an instance, a
 * default one when the element or the whole style is absent.
 */
namespace Telerik.Windows.Controls.Map
{
    using System.Windows.Media;
    using System.Xml.Linq;

    public class KmlStyleData
    {
        public KmlStyleData(XElement style)
        {
            if (style != null)
            {
                XElement icon = KmlReader.GetChildByName(style, "IconStyle");
                if (icon != null)
                {
                    this.IconStyle = new IconStyleData(icon);
                }

                XElement balloon = KmlReader.GetChildByName(style, "BalloonStyle");
                if (balloon != null)
                {
                    BalloonStyleData balloonStyle = new BalloonStyleData();
                    // Missing colors fall back to a transparent background and black text.
                    balloonStyle.Background = KmlReader.GetColor(balloon, "bgColor") ?? Colors.Transparent;
                    balloonStyle.Foreground = KmlReader.GetColor(balloon, "textColor") ?? Colors.Black;
                    XElement balloonText = KmlReader.GetChildByName(balloon, "text");
                    // The whole <text> element is kept as XML, tag included; BalloonStyleData
                    // parses it and renders only the children.
                    balloonStyle.Text = balloonText != null ? balloonText.ToString() : null;
                    this.BalloonStyle = balloonStyle;
                }

                XElement line = KmlReader.GetChildByName(style, "LineStyle");
                if (line != null)
                {
                    this.LineStyle = new LineStyle(line);
                }
                else
                {
                    this.LineStyle = new LineStyle();
                }

                XElement poly = KmlReader.GetChildByName(style, "PolyStyle");
                if (poly != null)
                {
                    this.PolyStyle = new PolyStyle(poly);
                }
                else
                {
                    this.PolyStyle = new PolyStyle();
                }
            }
            else
            {
                this.LineStyle = new LineStyle();
                this.PolyStyle = new PolyStyle();
            }
        }

        public BalloonStyleData BalloonStyle { get; set; }

        public IconStyleData IconStyle { get; set; }

        public LineStyle LineStyle { get; set; }

        public PolyStyle PolyStyle { get; set; }
    }
}
