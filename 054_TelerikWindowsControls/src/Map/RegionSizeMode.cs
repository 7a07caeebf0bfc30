/*
 * Two region sizing modes; Dynamic is zero and the default.
 */
namespace Telerik.Windows.Controls.Map
{
    public enum RegionSizeMode
    {
        Dynamic,
        Static
    }
}
