/*
 * Route path detail, None or Points; None is zero and the default.
 */
namespace Telerik.Windows.Controls.Map
{
    public enum RoutePathType
    {
        None,
        Points
    }
}
