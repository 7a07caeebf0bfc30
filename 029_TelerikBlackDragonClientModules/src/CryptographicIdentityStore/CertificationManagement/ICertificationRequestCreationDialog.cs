namespace Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore.CertificationManagement
{
    /// <summary>
    /// The dialog that creates a certificate signing request.
    /// </summary>
    public interface ICertificationRequestCreationDialog : IDialog
    {
    }
}
