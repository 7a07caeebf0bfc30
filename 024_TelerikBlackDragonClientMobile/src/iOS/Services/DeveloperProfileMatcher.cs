/*
 * Pairs iOS provisions with their signing certificates and any local cryptographic identity
 * holding that certificate, then ranks the pairings for an app identifier. Match narrows the
 * store's provisions by app identifier and expiry and yields one profile per unexpired
 * certificate. GetBestMatchedDeveloperProfile keeps only profiles with an identity, ranks them by
 * connected provisioned devices and prefers a development provision. Both stores are MEF imports
 * and must be set before matching.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Telerik.BlackDragon.Client.Security;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Mobile.iOS.Services
{
    [Export(typeof(IDeveloperProfileMatcher))]
    internal class DeveloperProfileMatcher : IDeveloperProfileMatcher
    {
        [Import]
        internal IMobileProvisionStoreService MobileProvisionStoreService { get; set; }

        [Import]
        internal ICryptographicIdentityStoreService CryptographicIdentityStoreService { get; set; }

        public DeveloperProfile GetBestMatchedDeveloperProfile(string appIdentifier, IEnumerable<IMobileDevice> connectedDevices, Func<Provision, bool> provisionsFilter)
        {
            var devProfiles = (from runtimeprofile in this.Match(appIdentifier, provisionsFilter)
                            where runtimeprofile.CryptographicIdentity != null
                            select new
                            {
                                // Devices is the overlap of provisioned IDs and connected device
                                // IDs; a wildcard provision with no devices counts zero.
                                developerProfile = runtimeprofile,
                                devices = from provisionedDevice in runtimeprofile.Provision.ProvisionedDevices
                                          from connectedDevice in connectedDevices
                                          where provisionedDevice == connectedDevice.Identifier
                                          select provisionedDevice
                            })
                            .OrderByDescending(a => a.developerProfile.Provision.ApplicationIdentifier)
                            .OrderByDescending(a => a.devices.Count())
                            .Select(a => a.developerProfile);

            // The best-ranked development profile wins; otherwise the best of any type, or null
            // when nothing matched.
            var result = devProfiles.FirstOrDefault(c => c.Provision.ProvisionType == Common.Data.MobileService.ProvisionType.Development);
            if (result == null)
            {
                result = devProfiles.FirstOrDefault();
            }

            return result;
        }

        public IEnumerable<DeveloperProfile> Match(string appIdentifier)
        {
            return Match(appIdentifier, this.MobileProvisionStoreService.Provisions, this.CryptographicIdentityStoreService.Identities);
        }

        private IEnumerable<DeveloperProfile> Match(string appIdentifier, Func<Provision, bool> provisionsfilter)
        {
            return Match(appIdentifier, this.MobileProvisionStoreService.Provisions.Where(provisionsfilter), this.CryptographicIdentityStoreService.Identities);
        }

        private static IEnumerable<DeveloperProfile> Match(string appIdentifier, IEnumerable<Provision> provisionCandidates, IEnumerable<ICryptographicIdentity> identityCandidates)
        {
            // A trailing asterisk makes a prefix match, so "com.example.*" accepts
            // "com.example.app"; comparing to today's midnight drops anything expiring today.
            return from p in provisionCandidates
                   where p.ApplicationIdentifier.EndsWith("*") ? appIdentifier.StartsWith(p.ApplicationIdentifier.TrimEnd('*')) : appIdentifier == p.ApplicationIdentifier
                   where p.ExpirationDate > DateTime.Today
                   from cert in p.Certificates
                   where cert.NotAfter > DateTime.Today
                   select new
                   {
                       p,
                       cert,
                       identities = from i in identityCandidates
                                    where cert.Equals(i.Certificate)
                                    select i
                   }
                   into a
                   select new DeveloperProfile(a.p, a.cert, a.identities.FirstOrDefault());
        }
    }
}
