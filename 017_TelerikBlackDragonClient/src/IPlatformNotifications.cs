namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// The view that shows the account's platform notifications in the IDE's frame.
    /// </summary>
    public interface IPlatformNotifications
    {
    }
}
