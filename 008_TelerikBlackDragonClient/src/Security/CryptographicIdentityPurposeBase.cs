using System;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.Security
{
    /// <summary>
    /// Abstract base type for cryptographic identity purposes.
    /// </summary>
    public abstract class CryptographicIdentityPurposeBase : ICryptographicIdentityPurpose
    {
        /// <summary>
        /// Gets the identifier of this instance.
        /// </summary>
        /// <value>The identifier.</value>
        public string Identifier { get; private set; }

        /// <summary>
        /// Gets the display name of this instance.
        /// </summary>
        /// <value>The display name.</value>
        public virtual string DisplayName
        {
            // With no override, the display name falls back to the raw identifier.
            get { return this.Identifier; }
        }
        
        /// <summary>
        /// Gets the image URI of this instance.
        /// </summary>
        /// <value>The image URI.</value>
        public virtual string ImageUri
        {
            // An empty string means no image; derived purposes override this to supply one.
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets the expiration date of the subject certificate.
        /// </summary>
        /// <value>The expiration date of the subject certificate.</value>
        public virtual DateTime? MinimumExpirationDate
        {
            // Null means the purpose places no lower bound on the certificate expiration date.
            get { return null; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CryptographicIdentityPurposeBase" /> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        protected CryptographicIdentityPurposeBase(string identifier)
        {
            // The identifier is fixed at construction and is what TryGetPurpose matches against
            // the stored attribute.
            this.Identifier = identifier;
        }

        /// <summary>
        /// The base accepts any generation data; derived purposes override this to reject data that
        /// does not fit them.
        /// </summary>
        public virtual PurposeValidationResult Validate(Telerik.BlackDragon.Common.Data.IdentityStoreService.IdentityGenerationData identityGenerationData)
        {
            return PurposeValidationResult.ValidResult;
        }
    }
}
