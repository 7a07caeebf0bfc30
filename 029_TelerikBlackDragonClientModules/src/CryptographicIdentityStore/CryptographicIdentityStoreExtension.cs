/*
 * An extension with an empty Initialize. It only declares an import of the identity store service,
 * which MEF supplies when composing the extension.
 */
namespace Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Services;

    public class CryptographicIdentityStoreExtension : IExtension
    {
        [Import]
        public ICryptographicIdentityStoreService CryptographicIdentityStoreService { get; set; }

        public void Initialize()
        {
        }
    }
}
