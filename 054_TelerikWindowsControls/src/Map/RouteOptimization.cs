/*
 * Route goals, shortest distance or shortest time; MinimizeDistance is zero and the default.
 */
namespace Telerik.Windows.Controls.Map
{
    public enum RouteOptimization
    {
        MinimizeDistance,
        MinimizeTime
    }
}
