/*
 * Reads a KML IconStyle element into an icon URL, a hot spot and a scale, using KmlReader helpers
 * to find children and read values. Missing parts get defaults: no href leaves IconUrl null, no
 * hotSpot child gives a new HotSpot, and a missing scale gives 1.0.
 */
using System.Xml.Linq;

namespace Telerik.Windows.Controls.Map
{
   public class IconStyle
   {
        public IconStyle(XElement iconStyle)
        {
            var icon = KmlReader.GetChildByName(iconStyle, "Icon");
            if (icon != null)
            {
                var href = KmlReader.GetChildByName(icon, "href");
                if (href != null)
                {
                    this.IconUrl = href.Value;
                }
            }

            var hotSpot = KmlReader.GetChildByName(iconStyle, "hotSpot");
            if (hotSpot != null)
            {
                // x and y default to 0.5 when their attributes are absent.
                this.HotSpot = new HotSpot()
                {
                    X = KmlReader.GetDoubleAttribute(hotSpot, "x", 0.5),
                    XUnits = StringToHotSpotUnits(KmlReader.GetStringAttribute(hotSpot, "xunits")),
                    Y = KmlReader.GetDoubleAttribute(hotSpot, "y", 0.5),
                    YUnits = StringToHotSpotUnits(KmlReader.GetStringAttribute(hotSpot, "yunits"))
                };
            }
            else
            {
                this.HotSpot = new HotSpot();
            }

            // Every hot spot, whether read or defaulted, is marked as using KML coordinates.
            this.HotSpot.CoordinateSystem = HotspotCoordinateSystem.Kml;

            this.Scale = KmlReader.GetDouble(iconStyle, "scale", 1.0);
        }

      public string IconUrl { get; set; }

      public HotSpot HotSpot { get; set; }

      public double Scale { get; set; }

       /// <summary>
       /// Matching is case-sensitive, and an unknown, empty or null value gives Fraction.
       /// </summary>
       private static HotSpotUnit StringToHotSpotUnits(string value)
        {
            HotSpotUnit hotSpot = HotSpotUnit.Fraction;
            switch (value)
            {
                case "fraction":
                    hotSpot = HotSpotUnit.Fraction;
                    break;
                case "pixels":
                    hotSpot = HotSpotUnit.Pixels;
                    break;
                case "insetPixels":
                    hotSpot = HotSpotUnit.InsetPixels;
                    break;
            }

            return hotSpot;
        }
   }
}
