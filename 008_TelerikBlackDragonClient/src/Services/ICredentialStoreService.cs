using System;
using System.Net;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Saves and restored credentials, using Password Store Manager credential store.
    /// </summary>
    public interface ICredentialStoreService
    {
        /// <summary>
        /// Gets credentials for the specified credential store.
        /// </summary>
        /// <param name="credentialStoreSettings">The meta-data needed to identify credentials in the password store.</param>		
        /// <returns>Token for the returned credentials.</returns>
        ICredentialToken GetCredentials(CredentialStoreSettings credentialStoreSettings);

        /// <summary>
        /// Gets credentials for the specified credential store.
        /// </summary>
        /// <param name="credentialStoreSettings">The meta-data needed to identify credentials in the password store.</param>		
        /// <returns>Token for the returned credentials.</returns>
        Task<ICredentialToken> GetCredentialsAsync(CredentialStoreSettings credentialStoreSettings);
    }
    
    /// <summary>
    /// Token which on dispose allows lifetime management for the returned user name and password.
    /// </summary>
    public interface ICredentialToken : IDisposable
    {
        /// <summary>
        /// Gets the credentials.
        /// </summary>
        /// <returns>
        /// The credentials.
        /// </returns>
        NetworkCredential Credentials { get; }

        /// <summary>
        /// Confirms the token that it has been properly used (e.g. login succeeded).
        /// </summary>
        void Confirm();

        /// <summary>
        /// Discards the token marking it as indication that the credentials were used in a wrong way (e.g. login failed).
        /// </summary>
        void Discard();
    }
}
