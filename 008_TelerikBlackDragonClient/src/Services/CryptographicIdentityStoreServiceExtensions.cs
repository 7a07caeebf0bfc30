namespace Telerik.BlackDragon.Client.Services
{
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using Telerik.BlackDragon.Client.Security;

    /// <summary>
    /// Defines the set of extensions for the cryptographic identity store service.
    /// </summary>
    public static class CryptographicIdentityStoreServiceExtensions
    {
        /// <summary>
        /// Returns the <see cref="ICryptographicIdentity"/> that presents the specified certificate.
        /// </summary>
        /// <param name="cryptographicIdentityStoreService">The identity store service.</param>
        /// <param name="certificate">The certificate.</param>
        /// <returns>The <see cref="ICryptographicIdentity"/> that das been found ot <B> null as Nothing in Visual Basic</B> if nothing has been found.</returns>
        public static ICryptographicIdentity GetIdentity(this ICryptographicIdentityStoreService cryptographicIdentityStoreService, X509Certificate2 certificate)
        {
            // Uses X509Certificate2.Equals, which compares certificate identity rather than
            // reference; the first match wins, and an identity with a null Certificate throws.
            return cryptographicIdentityStoreService.Identities.FirstOrDefault(i => i.Certificate.Equals(certificate));
        }
    }
}
