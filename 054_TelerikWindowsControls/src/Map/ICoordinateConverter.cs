/*
 * Contract for converting locations one at a time or as whole collections in both directions, and
 * for formatting a location as a string or building one from an untyped value. The TypeConverter
 * attribute names CoordinateConverters as the converter for values of this interface type.
 */
using System.ComponentModel;

namespace Telerik.Windows.Controls.Map
{
    [TypeConverter(typeof(CoordinateConverters))]
    public interface ICoordinateConverter
    {
        LocationCollection ConvertBack(LocationCollection collection);

        LocationCollection ConvertTo(LocationCollection collection);

        Location FromLocation(Location location);

        string ToString(Location location);

        Location ToLocation(object coordinates);
    }
}
