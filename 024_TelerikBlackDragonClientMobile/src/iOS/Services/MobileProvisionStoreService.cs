/*
 * Keeps an observable list of mobile provisions in step with a remote service. Each public async
 * method calls the service through an executor from the HTTP context first, and changes the local
 * list only after that call returns. Every change to the list is posted to the imported
 * SynchronizationContext, so it runs there rather than on the caller's thread, and it may run
 * after the awaiting method has returned. An import also matches each certificate in the new
 * provision against pending certificate requests in the identity store and imports the matches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Security;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Collections;
using Telerik.BlackDragon.Common.Cryptography;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;
using Org.BouncyCastle.Security;

namespace Telerik.BlackDragon.Client.Mobile.iOS.Services
{
    [Export(typeof(IMobileProvisionStoreService))]
    [Export(typeof(IMobileProvisionManagementService))]
    internal class MobileProvisionStoreService : IMobileProvisionStoreService, IMobileProvisionManagementService
    {
        /// <summary>
        /// Backing list, changed only inside callbacks posted to SynchronizationContext; consumers
        /// see it through the read-only Provisions wrapper.
        /// </summary>
        private readonly ObservableCollection<Provision> provisions;

        public IObservableEnumerable<Provision> Provisions { get; private set; }

        [Import]
        internal IHttpServiceContext HttpServiceContext { get; set; }

        [Import]
        internal ICryptographicIdentityStoreService CryptographicIdentityStoreService { get; set; }

        /// <summary>
        /// Target of every list change, so it must be imported before any load, add, remove or
        /// clear is called.
        /// </summary>
        [Import]
        internal SynchronizationContext SynchronizationContext { get; set; }

        public MobileProvisionStoreService()
        {
            this.provisions = new ObservableCollection<Provision>();
            this.Provisions = this.provisions.ToObservableEnumerable();
        }

        public async Task ImportProvisionAsync(Stream provisionStream)
        {
            // The server turns the stream into provision data; if this call throws, nothing below
            // runs and the list is unchanged.
            ProvisionData provisionData = await HttpServiceContext.GetExecutor<IMobileProvisionServiceContract>().ExecuteAsync((o) => o.ImportProvision(provisionStream)).OnDefaultScheduler();
            Provision provision = Provision.FromProvisionData(provisionData, SettingsScope.User);
            this.AddProvision(provision);
            // AddProvision has only posted its change by now, so certificate handling can start
            // before the list shows the new provision.
            this.CompleteCertificateRequest(provision.Certificates);
        }
        
        public async Task RemoveProvisionAsync(Provision provision)
        {
            // The local entry is removed only if the server call completes without throwing.
            await HttpServiceContext.GetExecutor<IMobileProvisionServiceContract>().ExecuteAsync((o) => o.RemoveProvision(provision.Identifier)).OnDefaultScheduler();
            this.RemoveProvision(provision);
        }

        public async Task LoadProvisionsAsync()
        {
            // The two calls are awaited one after the other, and the merged sequence lists account
            // provisions before user ones; if either call throws, the list is left as it was.
            IEnumerable<Provision> provisions = await this.GetAccountProvisionsAsync();
            IEnumerable<Provision> userProvisions = await this.GetUserProvisionsAsync();
            provisions = provisions.Concat(userProvisions);
            this.LoadProvisions(provisions); 
        }

        private async Task<IEnumerable<Provision>> GetAccountProvisionsAsync()
        {
            ProvisionData[] provisions = await this.HttpServiceContext.GetExecutor<IAccountMobileProvisionServiceContract>().ExecuteAsync((serviceContract) => serviceContract.GetProvisions());
            return Provision.FromProvisionData(provisions, SettingsScope.Account);
        }

        private async Task<IEnumerable<Provision>> GetUserProvisionsAsync()
        {
            ProvisionData[] provisions = await this.HttpServiceContext.GetExecutor<IMobileProvisionServiceContract>().ExecuteAsync((serviceContract) => serviceContract.GetProvisions());
            return Provision.FromProvisionData(provisions, SettingsScope.User);
        }

        private void LoadProvisions(IEnumerable<Provision> provisions)
        {
            // Clear and AddRange run in one posted callback, so no other posted add or remove can
            // land between them.
            this.SynchronizationContext.Post(() =>
            {
                this.provisions.Clear();
                this.provisions.AddRange(provisions);
            });
        }

        private void AddProvision(Provision provision)
        {
            this.SynchronizationContext.Post(() => 
            { 
                this.provisions.Add(provision); 
            });    
        }

        private void RemoveProvision(Provision provision)
        {
            this.SynchronizationContext.Post(() => 
            { 
                this.provisions.Remove(provision); 
            });
        }

        public void ClearProvisions()
        {
            // The Clear method is itself the posted callback.
            this.SynchronizationContext.Post(this.provisions.Clear);
        }

        private void CompleteCertificateRequest(IEnumerable<X509Certificate2> certificates)
        {
            foreach (X509Certificate2 certificate in certificates)
            {
                Org.BouncyCastle.X509.X509Certificate bouncyCertificate = DotNetUtilities.FromX509Certificate(certificate);
                Org.BouncyCastle.Crypto.AsymmetricKeyParameter bouncyPublicKey = bouncyCertificate.GetPublicKey();

                // The name comes from the certificate's public key, so a certificate matches a
                // request when their key-derived names agree, ignoring case.
                string uniqueFileName = CertificateHelper.GenerateUniqueName(bouncyPublicKey);

                IObservableEnumerable<ICertificateRequest> certificateRequests = this.CryptographicIdentityStoreService.CertificateRequests;
                if (certificateRequests.Any(request => { return request.UniqueName.Equals(uniqueFileName, StringComparison.OrdinalIgnoreCase); }))
                {
                    // The stream is disposed in a continuation once the import task ends, whether
                    // it succeeded or faulted. The task is not awaited, so this method returns
                    // before the imports finish.
                    MemoryStream certificateStream = new MemoryStream(bouncyCertificate.GetEncoded());

                    this.CryptographicIdentityStoreService.ImportCertificateAsync(certificateStream)
                        .ContinueWith((t) =>
                        {
                            certificateStream.Dispose();
                        });
                }
            }
        }
    }
}
