/*
 * Contract for reading map values from a data item: a double chosen by DataMember, a hotspot, a
 * location, a z-index and a zoom range.
 */
namespace Telerik.Windows.Controls.Map
{
    public interface IMapPropertyAccessor
    {
        double GetDouble(object item, DataMember dataMember);

        HotSpot GetHotspot(object item);

        Location GetLocation(object item);

        int GetZIndex(object item);

        ZoomRange GetZoomRange(object item);
    }
}
