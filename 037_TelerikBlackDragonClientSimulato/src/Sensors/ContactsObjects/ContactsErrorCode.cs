/*
 * Contacts error codes numbered 0 through 5 in declaration order, then PermissionDenied at 20.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors.ContactsObjects
{
    internal enum ContactsErrorCode
    {
        Unknown = 0,
        InvalidArgument,
        Timeout,
        PendingOperation,
        IO,
        NotSupported,
        PermissionDenied = 20
    }
}
