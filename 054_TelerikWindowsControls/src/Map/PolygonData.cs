using System.Security;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// A <see cref="MapShapeData"/> that represents a Polygon.
    /// </summary>
    public class PolygonData : PolylineData
    {
    }
}
