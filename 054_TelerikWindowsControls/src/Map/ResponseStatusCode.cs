/*
 * Success is 2 here but 0 in the geocode service's ResponseStatusCode, so convert between the two
 * by name, not by number.
 */
namespace Telerik.Windows.Controls.Map
{
    public enum ResponseStatusCode
    {
        BadRequest,
        ServerError,
        Success
    }
}
