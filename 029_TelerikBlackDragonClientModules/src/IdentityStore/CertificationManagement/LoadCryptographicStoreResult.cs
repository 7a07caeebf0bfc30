/*
 * Outcome of loading a cryptographic store, keeping a wrong password apart from other failures.
 */
namespace Telerik.BlackDragon.Client.Modules.IdentityStore.CertificationManagement
{
    public enum LoadCryptographicStoreResult
    {
        Success,

        IncorrectPassword,

        Failure
    }
}
