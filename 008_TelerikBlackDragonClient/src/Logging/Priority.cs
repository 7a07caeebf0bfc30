/*
 * Priority levels for log messages: None, High, Medium and Low.
 */
namespace Telerik.BlackDragon.Client.Logging
{
    public enum Priority
    {
        None,
        High,
        Medium,
        Low
    }
}
