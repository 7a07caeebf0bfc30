using System.Security.Cryptography.X509Certificates;

namespace Telerik.BlackDragon.Client.Security
{
    /// <summary>
    /// Represents extension methods for cryptographic identities.
    /// </summary>
    public static class CryptographicIdentityExtensions
    {
        /// <summary>
        /// Compared against the issuer's simple name, ignoring case.
        /// </summary>
        private const string AppleCertificationAuthority = "Apple Worldwide Developer Relations Certification Authority";

        /// <summary>
        /// Determines whether the certificate is issued by apple.
        /// </summary>
        /// <param name="identity">The cryptographic identity.</param>
        /// <returns>True if the certificate is issued by apple, otherwise false.</returns>
        public static bool IsAppleCertificationAuthority(this ICryptographicIdentity identity)
        {
            return identity.IsCertificationAuthority(AppleCertificationAuthority);
        }

        /// <summary>
        /// Determines whether the certificate is issued by android.
        /// </summary>
        /// <param name="identity">The cryptographic identity.</param>
        /// <returns>True if the certificate is issued by android, otherwise false.</returns>
        public static bool IsAndroidCertificationAuthority(this ICryptographicIdentity identity)
        {
            // Any certificate not issued by the Apple authority counts as Android, including ones
            // from other issuers.
            return !identity.IsAppleCertificationAuthority();
        }
        
        /// <summary>
        /// Determines whether the certificate is issued by the specified authority.
        /// </summary>
        /// <param name="identity">The cryptographic identity.</param>
        /// <param name="certificationAuthority">The certification authority.</param>
        /// <returns>True if the certificate is issued by the specified authority, false otherwise.</returns>
        public static bool IsCertificationAuthority(this ICryptographicIdentity identity, string certificationAuthority)
        {
            // The true argument selects the issuer name rather than the subject name.
            string distinguishedName = identity.Certificate.GetNameInfo(X509NameType.SimpleName, true);
            // Ordinal comparison that ignores case; a differently spelled issuer name does not
            // match.
            return distinguishedName.EqualsOrdinalIgnoreCase(certificationAuthority);
        }
    }
}
