/*
 * Contract for objects that report read-only geographic bounds as a LocationRect and a geographic
 * size as a Size.
 */
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    public interface IGeoSizeProvider
    {
        LocationRect GeoBounds
        {
            get;
        }

        Size GeoSize
        {
            get;
        }
    }
}
