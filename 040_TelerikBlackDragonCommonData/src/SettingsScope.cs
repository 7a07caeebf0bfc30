namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// Whether settings belong to the user or the account; User is 0.
    /// </summary>
    public enum SettingsScope
    {
        User,
        Account
    }
}
