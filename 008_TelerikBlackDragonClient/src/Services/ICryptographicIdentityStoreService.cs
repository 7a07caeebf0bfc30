/*
 * Async store of cryptographic identities and certificate requests, both exposed as observable
 * collections. Identities come from importing a password-protected store stream, importing a
 * certificate, or self-signed generation. Signing requests are generated from subject name-value
 * pairs, and existing requests are downloaded or removed by unique name.
 */
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Threading.Tasks;

using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.Security;
using Telerik.BlackDragon.Common.Collections;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.IdentityStoreService;

namespace Telerik.BlackDragon.Client.Services
{
    public interface ICryptographicIdentityStoreService
    {
        IObservableEnumerable<ICryptographicIdentity> Identities { get; }

        IObservableEnumerable<ICertificateRequest> CertificateRequests { get; }

        /// <summary>
        /// Importing a store takes the store's password as a SecureString and returns the
        /// identities read from it.
        /// </summary>
        Task<IEnumerable<ICryptographicIdentity>> ImportStoreAsync(SecureString password, Stream storeStream);

        Task ImportCertificateAsync(Stream certificateStream);

        Task RemoveCertificateRequestAsync(string uniqueName);

        Task<Stream> DownloadCertificateRequestAsync(string uniqueName);

        Task RemoveIdentityAsync(ICryptographicIdentity identity);

        Task<Stream> GenerateCertificateSigningRequestAsync(
            IDictionary<string, string> subjectNameValues);

        Task<Stream> DownloadCryptographicIdentityAsync(ICryptographicIdentity identity, SecureString password);

        Task<ICryptographicIdentity> GenerateSelfSignedIdentityAsync(IdentityGenerationData generationData);
    }
}
