/*
 * Three map modes; Road is zero and the default.
 */
namespace Telerik.Windows.Controls.Map
{
    public enum MapMode
    {
        Road,
        Aerial,
        Birdseye
    }
}
