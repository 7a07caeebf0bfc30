/*
 * Keeps two observable lists, one of cryptographic identities and one of certificate requests, in
 * step with a remote identity store reached through HTTP service executors. Each public operation
 * calls a server contract first and then changes the local lists, so the local state follows what
 * the server returned. Every change to a list is handed to the imported SynchronizationContext
 * through Post, so list edits run on that context. Load methods replace a whole list, import and
 * generate methods append, and remove methods delete entries only after the server call. The
 * imported properties must be set by composition before any method runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Org.BouncyCastle.X509;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Modules;
using Telerik.BlackDragon.Client.Modules.CryptographicIdentityStore;
using Telerik.BlackDragon.Client.Modules.IdentityStore;
using Telerik.BlackDragon.Client.Security;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Common.Cryptography;
using Telerik.BlackDragon.Common.Data.IdentityStoreService;
using Org.BouncyCastle.Security;

namespace Telerik.BlackDragon.Client.Services.Implementation
{
    /// <summary>
    /// Exported under both service interfaces. The three import properties below are filled by the
    /// composition container, not by the constructor.
    /// </summary>
    [Export(typeof(ICryptographicIdentityStoreService))]
    [Export(typeof(ICryptographicIdentityManagementService))]
    public class CryptographicIdentityStoreService : ICryptographicIdentityStoreService, ICryptographicIdentityManagementService
    {
        /// <summary>
        /// Backing lists, changed only inside callbacks posted to SynchronizationContext. Callers
        /// see them through the wrapper properties created once in the constructor.
        /// </summary>
        private readonly ObservableCollection<ICryptographicIdentity> identities;
        private readonly ObservableCollection<ICertificateRequest> certificateRequests;

        /// <summary>
        /// Holds identities of both scopes: LoadIdentitiesAsync puts Account entries first, then
        /// User entries, while import and generate methods append User entries.
        /// </summary>
        public Common.Collections.IObservableEnumerable<ICryptographicIdentity> Identities
        {
            get;
            private set;
        }

        public Common.Collections.IObservableEnumerable<ICertificateRequest> CertificateRequests
        {
            get;
            private set;
        }

        [Import]
        internal IHttpServiceContext HttpServiceContext
        {
            get;
            set;
        }

        [Import]
        internal IFileDialogService FileDialogService
        {
            get;
            set;
        }

        /// <summary>
        /// Every collection change is posted here, so it must be set before any method that adds,
        /// removes or loads runs.
        /// </summary>
        [Import]
        internal SynchronizationContext SynchronizationContext
        {
            get;
            set;
        }

        public CryptographicIdentityStoreService()
        {
            this.identities = new ObservableCollection<ICryptographicIdentity>();
            this.certificateRequests = new ObservableCollection<ICertificateRequest>();

            this.Identities = this.identities.ToObservableEnumerable();
            this.CertificateRequests = this.certificateRequests.ToObservableEnumerable();
        }

        /// <summary>
        /// The password is turned into a plain string before the request is built, and the PKCS#12
        /// stream goes to the server as is. All returned identities are tagged User scope and
        /// appended with no duplicate check.
        /// </summary>
        public Task<IEnumerable<ICryptographicIdentity>> ImportStoreAsync(SecureString password, Stream storeStream)
        {
            string unsecurePassword = password.ConvertToUnsecureString();
            return this.HttpServiceContext.GetExecutor<ICryptographicIdentityStoreServiceContract>()
                .ExecuteAsync(o =>
                {
                    return o.ImportIdentity(ImportType.Pkcs12, unsecurePassword, storeStream);
                })
                .ContinueOnSynchronizationContextWith(t =>
                {
                    // Reading t.Result on a faulted task rethrows its error here, so nothing is
                    // added when the import fails.
                    IEnumerable<ICryptographicIdentity> result = CryptographicIdentity.FromIdentityData(t.Result, Common.Data.SettingsScope.User);
                    this.AddIdentities(result);

                    return result;
                });
        }

        /// <summary>
        /// Only the first identity the server returns is used; an empty result changes nothing. If
        /// the new certificate matches a pending request, that request is dropped from the local
        /// list only; no server call is made for it.
        /// </summary>
        public Task ImportCertificateAsync(Stream identityStream)
        {
            return this.HttpServiceContext.GetExecutor<ICryptographicIdentityStoreServiceContract>()
                .ExecuteAsync(o =>
                {
                    return o.ImportIdentity(ImportType.X509Certificate, string.Empty, identityStream);
                })
                .ContinueOnSynchronizationContextWith(t =>
                {
                    var identityData = t.Result.FirstOrDefault();
                    if (identityData != null)
                    {
                        var cryptographicIdentity = CryptographicIdentity.FromIdentityData(identityData, Common.Data.SettingsScope.User);
                        this.AddIdentity(cryptographicIdentity);

                        // The certificate is converted to a BouncyCastle certificate so its public
                        // key can be read. That key yields a unique name to compare with the
                        // UniqueName that certificate requests carry.
                        var bouncyCastleCertificate = DotNetUtilities.FromX509Certificate(cryptographicIdentity.Certificate);
                        string uniqueName = CertificateHelper.GenerateUniqueName(bouncyCastleCertificate.GetPublicKey());

                        // The comparison ignores case, so the names "AB12" and "ab12" would match.
                        var request = this.certificateRequests.FirstOrDefault(r => r.UniqueName.Equals(uniqueName, StringComparison.OrdinalIgnoreCase));
                        if (request != null)
                        {
                            this.RemoveCertificateRequest(request);
                        }
                    }
                });
        }

        /// <summary>
        /// The server removal runs first, and the local entry is removed by reference to the given
        /// identity object.
        /// </summary>
        public Task RemoveIdentityAsync(ICryptographicIdentity identity)
        {
            return this.HttpServiceContext.GetExecutor<ICryptographicIdentityStoreServiceContract>()
                .ExecuteAsync(o =>
                {
                    o.RemoveIdentity(identity.Alias);
                })
                .ContinueOnSynchronizationContextWith(t =>
                    {
                        // Placed before the local removal, so the identity is dropped locally only
                        // once the continuation gets past the check of the server task.
                        t.PropagateExceptions();

                        this.RemoveIdentity(identity);
                    });
        }

        /// <summary>
        /// Makes two server round trips: one to generate the request, then one to fetch its content
        /// by the returned UniqueName. Unwrap flattens the nested Task&lt;Task&lt;Stream&gt;&gt;
        /// into the Task&lt;Stream&gt; callers await.
        /// </summary>
        public Task<Stream> GenerateCertificateSigningRequestAsync(IDictionary<string, string> subjectNameValues)
        {
            return this.HttpServiceContext.GetExecutor<ICryptographicIdentityStoreServiceContract>()
                .ExecuteAsync(o =>
                {
                    return o.GenerateCertificationRequest(subjectNameValues);
                })
                .ContinueOnSynchronizationContextWith(t =>
                    {
                        // The local add is only posted here, so it may not yet be applied when the
                        // returned stream task completes.
                        this.AddCertificateRequest(CertificateRequest.FromRequestData(t.Result));

                        return this.HttpServiceContext.GetExecutor<ICryptographicIdentityStoreServiceContract>()
                            .ExecuteAsync(o =>
                            {
                                return o.GetCertificateRequest(t.Result.UniqueName);
                            });
                    })
                .Unwrap();
        }

        /// <summary>
        /// Read only: no local list changes. The password is sent as a plain string.
        /// </summary>
        public Task<Stream> DownloadCryptographicIdentityAsync(ICryptographicIdentity identity, SecureString password)
        {
            return this.HttpServiceContext.GetExecutor<ICryptographicIdentityStoreServiceContract>()
                .ExecuteAsync(o =>
                    {
                        return o.GetIdentity(identity.Alias, password.ConvertToUnsecureString());
                    });
        }

        /// <summary>
        /// The generated identity is tagged User scope and appended to the local list.
        /// </summary>
        public Task<ICryptographicIdentity> GenerateSelfSignedIdentityAsync(IdentityGenerationData generationData)
        {
            return this.HttpServiceContext.GetExecutor<ICryptographicIdentityStoreServiceContract>()
                .ExecuteAsync(o =>
                {
                    return o.GenerateSelfSignedIdentity(generationData);
                })
                .ContinueOnSynchronizationContextWith(t =>
                    {
                        ICryptographicIdentity result = CryptographicIdentity.FromIdentityData(t.Result, Common.Data.SettingsScope.User);
                        this.AddIdentity(result);

                        return result;
                    });
        }

        /// <summary>
        /// The two fetches run one after the other, account first. If either throws, the await
        /// rethrows and the local list is left unchanged.
        /// </summary>
        public async Task LoadIdentitiesAsync()
        {
            var accountIdentities = await this.GetAccountIdentitiesAsync();
            var userIdentities = await this.GetUserIdentitiesAsync();

            var identities = accountIdentities.Concat(userIdentities);
            this.LoadIdentities(identities);
        }

        /// <summary>
        /// Uses the account contract, so its entries are tagged Account scope.
        /// </summary>
        private async Task<IEnumerable<ICryptographicIdentity>> GetAccountIdentitiesAsync()
        {
            var identityData = await this.HttpServiceContext.GetExecutor<IAccountCryptographicIdentityStoreServiceContract>()
                .ExecuteAsync(serviceContract => serviceContract.GetIdentities());
            return CryptographicIdentity.FromIdentityData(identityData, Common.Data.SettingsScope.Account); ;
        }

        /// <summary>
        /// Same fetch against the user contract, tagged User scope.
        /// </summary>
        private async Task<IEnumerable<ICryptographicIdentity>> GetUserIdentitiesAsync()
        {
            var identityData = await this.HttpServiceContext.GetExecutor<ICryptographicIdentityStoreServiceContract>()
                .ExecuteAsync(serviceContract => serviceContract.GetIdentities());
            return CryptographicIdentity.FromIdentityData(identityData, Common.Data.SettingsScope.User); ;
        }

        /// <summary>
        /// The parameter shadows the field, which is reached as this.identities. Clear and AddRange
        /// run in one posted callback, so other posted edits cannot land between them. The
        /// sequence, possibly a deferred Concat, is enumerated when the callback runs.
        /// </summary>
        private void LoadIdentities(IEnumerable<ICryptographicIdentity> identities)
        {
            this.SynchronizationContext.Post(() =>
            {
                this.identities.Clear();
                this.identities.AddRange(identities);
            });
        }

        /// <summary>
        /// Appends without checking for entries already present.
        /// </summary>
        private void AddIdentities(IEnumerable<ICryptographicIdentity> identities)
        {
            this.SynchronizationContext.Post(() =>
            {
                this.identities.AddRange(identities);
            });
        }

        private void AddIdentity(ICryptographicIdentity identity)
        {
            this.SynchronizationContext.Post(() =>
            {
                this.identities.Add(identity);
            });
        }

        /// <summary>
        /// Removal uses the collection's equality, and nothing happens when the item is absent.
        /// </summary>
        private void RemoveIdentity(ICryptographicIdentity identity)
        {
            this.SynchronizationContext.Post(() =>
            {
                this.identities.Remove(identity);
            });
        }

        /// <summary>
        /// The method group is bound to the field's collection instance, which never changes
        /// because the field is readonly.
        /// </summary>
        public void ClearIdentities()
        {
            this.SynchronizationContext.Post(this.identities.Clear);
        }

        /// <summary>
        /// Replaces the local request list with the server's full list.
        /// </summary>
        public async Task LoadCertificateRequestsAsync()
        {
            var certificateRequests = await this.GetCertificateRequestsAsync();

            this.LoadCertificateRequests(certificateRequests);
        }

        /// <summary>
        /// The server removal runs first, and the local match is then found by case-insensitive
        /// UniqueName. A request absent locally is simply skipped.
        /// </summary>
        public Task RemoveCertificateRequestAsync(string uniqueName)
        {
            return this.HttpServiceContext.GetExecutor<ICryptographicIdentityStoreServiceContract>()
                .ExecuteAsync(o =>
                    {
                        o.RemoveCertificateRequest(uniqueName);
                    })
                .ContinueOnSynchronizationContextWith(t =>
                    {
                        t.PropagateExceptions();
                        ICertificateRequest request = this.certificateRequests.FirstOrDefault(r => r.UniqueName.Equals(uniqueName, StringComparison.OrdinalIgnoreCase));
                        if (request != null)
                        {
                            this.RemoveCertificateRequest(request);
                        }
                    });
        }

        /// <summary>
        /// Read only: fetches the request content without touching the local list.
        /// </summary>
        public Task<Stream> DownloadCertificateRequestAsync(string uniqueName)
        {
            return this.HttpServiceContext.GetExecutor<ICryptographicIdentityStoreServiceContract>()
                .ExecuteAsync(o =>
                {
                    return o.GetCertificateRequest(uniqueName);
                });
        }

        /// <summary>
        /// Converts the server data into request objects, which LoadCertificateRequests then posts
        /// as a full replacement.
        /// </summary>
        private async Task<IEnumerable<ICertificateRequest>> GetCertificateRequestsAsync()
        {
            var requestData = await this.HttpServiceContext.GetExecutor<ICryptographicIdentityStoreServiceContract>()
                .ExecuteAsync(serviceContract => serviceContract.GetCertificateRequests());
            return CertificateRequest.FromRequestData(requestData);
        }

        /// <summary>
        /// Same clear-then-add pattern as LoadIdentities, in one posted callback.
        /// </summary>
        private void LoadCertificateRequests(IEnumerable<ICertificateRequest> certificateRequests)
        {
            this.SynchronizationContext.Post(() =>
            {
                this.certificateRequests.Clear();
                this.certificateRequests.AddRange(certificateRequests);
            });
        }

        /// <summary>
        /// Appends without a duplicate check. GenerateCertificateSigningRequestAsync relies on this
        /// to show a new request before its content is fetched.
        /// </summary>
        private void AddCertificateRequest(ICertificateRequest certificateRequest)
        {
            this.SynchronizationContext.Post(() =>
            {
                this.certificateRequests.Add(certificateRequest);
            });
        }

        /// <summary>
        /// Called with an instance taken from the local list, so removal by reference finds it,
        /// unless another posted change removed it first.
        /// </summary>
        private void RemoveCertificateRequest(ICertificateRequest certificateRequest)
        {
            this.SynchronizationContext.Post(() =>
            {
                this.certificateRequests.Remove(certificateRequest);
            });
        }

        /// <summary>
        /// Posted like every other change, so it runs after edits that were posted earlier on this
        /// context.
        /// </summary>
        public void ClearCertificateRequests()
        {
            this.SynchronizationContext.Post(this.certificateRequests.Clear);
        }
    }
}
