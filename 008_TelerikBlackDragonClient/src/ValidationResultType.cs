/*
 * The outcome of a validation: success, warning or error.
 */
namespace Telerik.BlackDragon.Client
{
    public enum ValidationResultType
    {
        Success,
        Warning,
        Error
    }
}
