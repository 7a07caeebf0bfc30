using System.Security.Cryptography.X509Certificates;
using Telerik.BlackDragon.Client.Security;

namespace Telerik.BlackDragon.Client.Mobile.iOS.Services
{
    /// <summary>
    /// Pairs one provision with one of its certificates. Each certificate of a provision produces
    /// its own profile.
    /// </summary>
    public class DeveloperProfile
    {
        public Telerik.BlackDragon.Client.Mobile.iOS.Provision Provision { get; private set; }
        public X509Certificate2 Certificate { get; private set; }
        /// <summary>
        /// This is null when no installed identity holds the certificate, and such a profile cannot
        /// be used for signing.
        /// </summary>
        public ICryptographicIdentity CryptographicIdentity { get; private set; }

        /// <summary>
        /// Joins an iOS developer's provision to its corresponding certificate possibly bound to a concrete cryptographic identity.
        /// </summary>
        /// <param name="provision">The iOS developer provision.</param>
        /// <param name="certificate">The certificate bound to the iOS developer provision.</param>
        /// <param name="cryptographicIdentity">The cryptographic identity or <see cref="null"/> if the identity is not found on the machine.</param>
        public DeveloperProfile(Provision provision, X509Certificate2 certificate, ICryptographicIdentity cryptographicIdentity)
        {
            this.Provision = provision;
            this.Certificate = certificate;
            this.CryptographicIdentity = cryptographicIdentity;
        }
    }
}
