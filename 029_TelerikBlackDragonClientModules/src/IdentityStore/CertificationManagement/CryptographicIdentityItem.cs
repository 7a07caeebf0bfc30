using System;
using System.Security.Cryptography.X509Certificates;

using Telerik.BlackDragon.Client.Security;

namespace Telerik.BlackDragon.Client.Modules.IdentityStore.CertificationManagement
{
    /// <summary>
    /// Defines an item that represents a <see cref="ICryptographicIdentity"/> implementation.
    /// </summary>
    public class CryptographicIdentityItem : NotificationObject, IEquatable<CryptographicIdentityItem>
    {
        private readonly ICryptographicIdentity identity;

        /// <summary>
        /// Gets the identity that is represented by the current item.
        /// </summary>
        public ICryptographicIdentity Identity
        {
            get { return this.identity; }
        }

        /// <summary>
        /// Gets the identity alias.
        /// </summary>
        public string Alias
        {
            get { return this.identity.Alias; }
        }

        /// <summary>
        /// Gets the issuer of the identity.
        /// </summary>
        public string Issuer
        {
            // Uses the issuer's simple name, as the second argument asks for the issuer rather
            // than the subject.
            get { return this.identity.Certificate.GetNameInfo(X509NameType.SimpleName, true); }
        }

        /// <summary>
        /// Gets the identity expiration date.
        /// </summary>
        public DateTime ExpirationDate
        {
            // NotAfter is the last moment the certificate is valid.
            get { return this.identity.Certificate.NotAfter; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CryptographicIdentityItem" /> class.
        /// </summary>
        public CryptographicIdentityItem(ICryptographicIdentity identity)
        {
            this.identity = identity;
        }

        /// <summary>
        /// Two items are equal only when they wrap the same identity reference, so separate items
        /// for one identity compare equal.
        /// </summary>
        public bool Equals(CryptographicIdentityItem item)
        {
            if (ReferenceEquals(this, item))
            {
                return true;
            }

            if (ReferenceEquals(null, item))
            {
                return false;
            }

            // Uses == on the interface type, which is reference comparison unless both sides
            // compile against an overload.
            return this.identity == item.identity;
        }

        public override bool Equals(object other)
        {
            return this.Equals(other as CryptographicIdentityItem);
        }

        public override int GetHashCode()
        {
            // Hash follows the wrapped identity's hash so it agrees with Equals; throws if the
            // item was built with a null identity.
            return identity.GetHashCode();
        }
    }
}
