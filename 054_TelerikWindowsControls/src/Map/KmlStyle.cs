/*
 * Builds the styling for a KML Style element from its IconStyle, BalloonStyle, LineStyle and
 * PolyStyle children. Icon and balloon styles stay null when their child is missing. Line and poly
 * styles always get a value, falling back to their defaults when the child or the whole style
 * element is absent. A balloon reads bgColor and textColor through KmlReader.GetColor, falling
 * back to transparent and black.
 */
using System.Windows.Media;
using System.Xml.Linq;

namespace Telerik.Windows.Controls.Map
{
    public class KmlStyle
    {
        public KmlStyle(XElement style)
        {
            if (style != null)
            {
                var iconStyleElement = KmlReader.GetChildByName(style, "IconStyle");
                if (iconStyleElement != null)
                {
                    this.IconStyle = new IconStyle(iconStyleElement);
                }

                var balloonStyleElement = KmlReader.GetChildByName(style, "BalloonStyle");
                if (balloonStyleElement != null)
                {
                    var textElement = KmlReader.GetChildByName(balloonStyleElement, "text");
                    // Text is assigned last, so the earlier colour setters return at once and the
                    // template is built only once, already holding both colours.
                    BalloonStyle balloonStyle = new BalloonStyle
                                                    {
                                                        Background =
                                                            KmlReader.GetColor(balloonStyleElement, "bgColor") ??
                                                            Colors.Transparent,
                                                        Foreground =
                                                            KmlReader.GetColor(balloonStyleElement, "textColor") ??
                                                            Colors.Black,
                                                        Text =
                                                            textElement != null ? textElement.ToString() : null
                                                    };
                    this.BalloonStyle = balloonStyle;
                }

                var lineStyleElement = KmlReader.GetChildByName(style, "LineStyle");
                if (lineStyleElement != null)
                {
                    this.LineStyle = new LineStyle(lineStyleElement);
                }
                else
                {
                    this.LineStyle = new LineStyle();
                }

                var polyStyleElement = KmlReader.GetChildByName(style, "PolyStyle");
                if (polyStyleElement != null)
                {
                    this.PolyStyle = new PolyStyle(polyStyleElement);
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

        public BalloonStyle BalloonStyle
        {
            get;
            set;
        }

        public IconStyle IconStyle { get; set; }

        public LineStyle LineStyle
        {
            get;
            set;
        }

        public PolyStyle PolyStyle
        {
            get;
            set;
        }
    }

}
