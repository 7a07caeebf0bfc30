/*
 * Lists only those user-scoped cryptographic identities whose certification authority is
 * recognised as Android's, and reuses all import, export, delete and display behaviour of the
 * shared base class.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Security;

namespace Telerik.BlackDragon.Client.Modules.IdentityStore.CertificationManagement
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class AndroidCryptographicIdentityViewModel:CryptographicIdentityViewModelBase
    {
        /// <summary>
        /// Both checks must pass: the base user-scope rule first, then the Android authority test.
        /// </summary>
        protected override bool IsSupportedCryptographicIdentity(ICryptographicIdentity identity)
        {
            return base.IsSupportedCryptographicIdentity(identity) && identity.IsAndroidCertificationAuthority();
        }
    }
}
