/*
 * Shape source formats Kml and ShapeFile, with Auto as the zero default.
 */
namespace Telerik.Windows.Controls.Map
{
    public enum ShapeSourceType
    {
        Auto,
        Kml,
        ShapeFile
    }
}
