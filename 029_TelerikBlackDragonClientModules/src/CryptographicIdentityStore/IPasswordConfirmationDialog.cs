namespace Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore
{
    /// <summary>
    /// A password dialog that asks for the password twice and accepts it only when both entries match.
    /// </summary>
    public interface IPasswordConfirmationDialog : IPasswordDialog
    {
    }
}
