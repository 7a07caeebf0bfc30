/*
 * Reads a KML IconStyle element into an icon URL, a hot-spot descriptor string and a scale,
 * falling back to the default hot spot from KmlPointData when no hotSpot child exists.
 */
namespace Telerik.Windows.Controls.Map
{
    using System.Globalization;
    using System.Windows;
    using System.Xml.Linq;

    public class IconStyleData
    {
        public IconStyleData(XElement iconStyle)
        {
            XElement iconElement = KmlReader.GetChildByName(iconStyle, "Icon");
            if (iconElement != null)
            {
                XElement href = KmlReader.GetChildByName(iconElement, "href");
                if (href != null)
                {
                    this.IconUrl = href.Value;
                }
            }

            XElement hotSpotElement = KmlReader.GetChildByName(iconStyle, "hotSpot");
            string hotSpotString;
            if (hotSpotElement != null)
            {
                // A missing x or y counts as 0.5. The invariant culture keeps the dots in the
                // string, so <hotSpot x="32" xunits="pixels" y="1" yunits="fraction"/> gives "32,
                // Pixels, 1, Fraction, PART_Image, Kml".
                double x = KmlReader.GetDoubleAttribute(hotSpotElement, "x", 0.5);
                HotSpotUnit xUnit = StringToHotSpotUnits(KmlReader.GetStringAttribute(hotSpotElement, "xunits"));
                double y = KmlReader.GetDoubleAttribute(hotSpotElement, "y", 0.5);
                HotSpotUnit yUnit = StringToHotSpotUnits(KmlReader.GetStringAttribute(hotSpotElement, "yunits"));
                hotSpotString = string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}, {3}, {4}, {5}", x, xUnit, y, yUnit, "PART_Image", HotspotCoordinateSystem.Kml);
            }
            else
            {
                hotSpotString = KmlPointData.CreateDefaultHotSpot();
            }

            this.HotSpot = hotSpotString;

            // Scale is 1.0 when the element has no scale child.
            this.Scale = KmlReader.GetDouble(iconStyle, "scale", 1.0);
        }

        public string IconUrl { get; set; }

        public string HotSpot { get; set; }

        public double Scale { get; set; }

        /// <summary>
        /// Matching is case-sensitive, and null or any value other than the three listed, such as
        /// "Pixels", gives Fraction.
        /// </summary>
        private static HotSpotUnit StringToHotSpotUnits(string value)
        {
            HotSpotUnit units = HotSpotUnit.Fraction;
            switch (value)
            {
                case "fraction":
                    units = HotSpotUnit.Fraction;
                    break;
                case "pixels":
                    units = HotSpotUnit.Pixels;
                    break;
                case "insetPixels":
                    units = HotSpotUnit.InsetPixels;
                    break;
            }

            return units;
        }
    }
}
