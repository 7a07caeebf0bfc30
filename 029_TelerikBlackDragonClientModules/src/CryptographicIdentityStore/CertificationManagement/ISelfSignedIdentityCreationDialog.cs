namespace Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore.CertificationManagement
{
    /// <summary>
    /// The dialog that creates a self-signed cryptographic identity.
    /// </summary>
    public interface ISelfSignedIdentityCreationDialog : IDialog
    {
    }
}
