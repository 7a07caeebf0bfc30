/*
 * Restricts the shared identity list to user-scoped identities issued by an Apple certification
 * authority; all other behaviour comes from the base class.
 */
using Telerik.BlackDragon.Client.Security;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Modules.IdentityStore.CertificationManagement
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class iOSCryptographicIdentityViewModel:CryptographicIdentityViewModelBase
    {
        /// <summary>
        /// The base user-scope test runs first, then the Apple authority test, and both must hold.
        /// </summary>
        protected override bool IsSupportedCryptographicIdentity(ICryptographicIdentity identity)
        {
            return base.IsSupportedCryptographicIdentity(identity) && identity.IsAppleCertificationAuthority();
        }
    }
}
