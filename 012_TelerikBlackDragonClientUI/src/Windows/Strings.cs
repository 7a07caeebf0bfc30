namespace Telerik.BlackDragon.Client.UI.Windows
{
    /// <summary>
    /// Texts shown by this assembly's views.
    /// </summary>
    internal static class Strings
    {
        internal const string UpgradeSubscriptionMessage = "Your subscription does not include this feature. Upgrade your subscription to use it.";
    }
}
