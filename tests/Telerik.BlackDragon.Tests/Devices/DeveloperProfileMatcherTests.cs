/*
 * Builds self-signed certificates and provisions in memory, puts the matcher alone in a MEF
 * container whose store services are proxies answering only their collection getters, and checks
 * which provisions match an app identifier and which provision and identity pair is picked as
 * best. Provisions are made through a non-public factory found by reflection. Identities are fakes
 * whose Certificate getter returns an X509Certificate2 built from the same base64 text. A separate
 * test runs the deployment validator directly on a provision for other apps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.iOS;
using Telerik.BlackDragon.Client.Mobile.iOS.Services;
using Telerik.BlackDragon.Client.Mobile.iOS.ViewModels.Deployment;
using Telerik.BlackDragon.Client.Security;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;
using Xunit;
using Telerik.BlackDragon.Tests.Fakes;

namespace Telerik.BlackDragon.Tests.Devices
{
    /// <summary>
    /// Which provision and signing identity an iOS build is given, from the stored provisions and
    /// the identities in the store.
    /// </summary>
    public class DeveloperProfileMatcherTests
    {
        /// <summary>
        /// One RSA key pair, generated when the class is first used, signs every certificate here
        /// and supplies its public key, so the certificates differ only in serial, subject name and
        /// validity dates.
        /// </summary>
        private static readonly AsymmetricCipherKeyPair keys = CreateKeys();
        private static AsymmetricCipherKeyPair CreateKeys()
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            return generator.GenerateKeyPair();
        }

        /// <summary>
        /// Returns a base64 DER self-signed certificate whose issuer and subject are both
        /// "CN=iPhone Developer " plus the serial, valid from two days ago until notAfter; a past
        /// notAfter, such as yesterday, gives a certificate that has already expired.
        /// </summary>
        private static string Certificate(int serial, DateTime notAfter)
        {
            var generator = new X509V3CertificateGenerator();
            var name = new Org.BouncyCastle.Asn1.X509.X509Name("CN=iPhone Developer " + serial);
            generator.SetSerialNumber(BigInteger.ValueOf(serial));
            generator.SetIssuerDN(name);
            generator.SetSubjectDN(name);
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-2));
            generator.SetNotAfter(notAfter);
            generator.SetPublicKey(keys.Public);
            return Convert.ToBase64String(generator.Generate(new Asn1SignatureFactory("SHA256WithRSA", keys.Private)).GetEncoded());
        }

        /// <summary>
        /// Expiry is counted from today's date, so days of 30 gives a provision valid for a month
        /// and -1 gives one that ran out yesterday; the provision lists its one certificate and any
        /// device identifiers passed in.
        /// </summary>
        private static Provision Provision(string name, ProvisionType type, string applicationIdentifier, int days, string certificate, params string[] devices)
        {
            var data = new ProvisionData
            {
                Identifier = Guid.NewGuid(),
                Name = name,
                ProvisionType = type,
                ApplicationIdentifier = applicationIdentifier,
                ExpirationDate = DateTime.Today.AddDays(days),
                Certificates = new[] { certificate },
                ProvisionedDevices = devices,
            };
            // The factory is looked up among non-public statics by its exact parameter list
            // (ProvisionData, SettingsScope) and called with the user scope; if no method has that
            // signature, GetMethod returns null and the Invoke below fails.
            var create = typeof(Provision).GetMethod("FromProvisionData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static, null, new[] { typeof(ProvisionData), typeof(SettingsScope) }, null);
            return (Provision)create.Invoke(null, new object[] { data, SettingsScope.User });
        }

        [Fact]
        public void ADevelopmentProvisionWithAnIdentityWinsAndWildcardsExpiryAndMissingIdentitiesAreRespected()
        {
            var signing = Certificate(1, DateTime.UtcNow.AddDays(300));
            var distribution = Certificate(2, DateTime.UtcNow.AddDays(300));
            var expired = Certificate(3, DateTime.UtcNow.AddDays(-1));
            var unheld = Certificate(4, DateTime.UtcNow.AddDays(300));
            var provisions = new ObservableCollection<Provision>
            {
                Provision("store", ProvisionType.AppStore, "com.example.*", 30, distribution),
                Provision("dev", ProvisionType.Development, "com.example.app", 30, signing, "device-1"),
                Provision("dev, certificate expired", ProvisionType.Development, "com.example.app", 30, expired),
                Provision("dev, other apps", ProvisionType.Development, "com.other.*", 30, signing),
                Provision("dev, no identity", ProvisionType.Development, "com.example.app", 30, unheld),
                Provision("dev, expired", ProvisionType.Development, "*", -1, signing),
            };
            // Only certificates 1 to 3 are held, so certificate 4, used by "dev, no identity", has
            // no identity behind it. Each fake answers get_Certificate with its certificate and
            // any other call with null or a default.
            var identities = new ObservableCollection<ICryptographicIdentity>(
                new[] { signing, distribution, expired }.Select(c => new X509Certificate2(Convert.FromBase64String(c))).Select(certificate => Answers<ICryptographicIdentity>.With(call => call.MethodName == "get_Certificate" ? certificate : null)));

            var parts = typeof(IDeveloperProfileMatcher).Assembly;
            // GetType with true throws if the matcher type is absent, so the catalog holds exactly
            // that one part, and its imports are met only by the two fakes exported below.
            var catalog = new TypeCatalog(parts.GetType("Telerik.BlackDragon.Client.Mobile.iOS.Services.DeveloperProfileMatcher", true));
            using (var container = new CompositionContainer(catalog))
            {
                container.ComposeExportedValue(Answers<IMobileProvisionStoreService>.With(call => call.MethodName == "get_Provisions" ? provisions.ToObservableEnumerable() : null));
                container.ComposeExportedValue(Answers<ICryptographicIdentityStoreService>.With(call => call.MethodName == "get_Identities" ? identities.ToObservableEnumerable() : null));
                var matcher = container.GetExportedValue<IDeveloperProfileMatcher>();

                // Sorted so that the check ignores the order Match returns. The expected set
                // leaves out the provision whose certificate expired, the one for com.other.* and
                // the one past its own expiry. It keeps "store" through the com.example.*
                // wildcard, and keeps "dev, no identity" even though no identity holds its
                // certificate.
                Assert.Equal(new[] { "dev", "dev, no identity", "store" }, matcher.Match("com.example.app").Select(p => p.Provision.Name).OrderBy(n => n));

                // With no devices and a filter that accepts everything, the best choice must be
                // "dev" paired with the identity holding certificate 1, not "dev, no identity" or
                // the App Store provision.
                var best = matcher.GetBestMatchedDeveloperProfile("com.example.app", Enumerable.Empty<IMobileDevice>(), p => true);
                Assert.Equal("dev", best.Provision.Name);
                Assert.Equal(new X509Certificate2(Convert.FromBase64String(signing)), best.CryptographicIdentity.Certificate);

                // The filter drops every Development provision, which leaves "store" as the only
                // candidate.
                var forTheStore = matcher.GetBestMatchedDeveloperProfile("com.example.app", Enumerable.Empty<IMobileDevice>(), p => p.ProvisionType != ProvisionType.Development);
                Assert.Equal("store", forTheStore.Provision.Name);

                // No unexpired provision covers this identifier, because the "*" provision is past
                // its expiry, so the result is null rather than an exception.
                Assert.Null(matcher.GetBestMatchedDeveloperProfile("org.unknown", Enumerable.Empty<IMobileDevice>(), p => true));
            }
        }

        [Fact]
        public void AnExplicitProvisionMatchesOnlyItsOwnAppAndNotALongerIdentifierItBegins()
        {
            var provisions = new ObservableCollection<Provision> { Provision("dev", ProvisionType.Development, "com.example.app", 30, Certificate(6, DateTime.UtcNow.AddDays(300))) };
            var catalog = new TypeCatalog(typeof(IDeveloperProfileMatcher).Assembly.GetType("Telerik.BlackDragon.Client.Mobile.iOS.Services.DeveloperProfileMatcher", true));
            using (var container = new CompositionContainer(catalog))
            {
                container.ComposeExportedValue(Answers<IMobileProvisionStoreService>.With(call => call.MethodName == "get_Provisions" ? provisions.ToObservableEnumerable() : null));
                container.ComposeExportedValue(Answers<ICryptographicIdentityStoreService>.With(call => call.MethodName == "get_Identities" ? new ObservableCollection<ICryptographicIdentity>().ToObservableEnumerable() : null));
                var matcher = container.GetExportedValue<IDeveloperProfileMatcher>();

                // "com.example.application" begins with "com.example.app", so the empty result
                // shows an explicit identifier is compared whole and not as a prefix. The identity
                // store is empty here, yet Match still returns the provision.
                Assert.Single(matcher.Match("com.example.app"));
                Assert.Empty(matcher.Match("com.example.application"));
            }
        }

        [Fact]
        public void AProvisionForOtherAppsFailsTheCodesigningCheckWithTheMismatchMessage()
        {
            var provision = Provision("dev, other apps", ProvisionType.Development, "com.other.*", 30, Certificate(5, DateTime.UtcNow.AddDays(300)));

            // The identity passed is null, yet the result must still report the identifier
            // mismatch; the error is checked only by its opening sentence.
            var result = new iOSDeploymentValidator().ValidateCodeSigningProfile(provision, null, "com.example.app");

            Assert.True(result.IsAppIdentifierMismatch());
            Assert.False(result.IsSuccessful);
            Assert.StartsWith("The selected provisioning profile has a mismatched application identifier.", result.Error);
        }
    }
}
