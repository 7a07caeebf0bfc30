using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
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
using Telerik.BlackDragon.Client.Security;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;
using Xunit;

namespace Telerik.BlackDragon.Tests.Devices
{
    /// <summary>
    /// Which provision and signing identity an iOS build is given, from the stored provisions and
    /// the identities in the store.
    /// </summary>
    public class DeveloperProfileMatcherTests
    {
        private static readonly AsymmetricCipherKeyPair keys = CreateKeys();

        /// <summary>
        /// Answers an interface's property getters from the given values by property name.
        /// </summary>
        private class Holding<T> : RealProxy
        {
            private readonly IDictionary<string, object> values;

            private Holding(IDictionary<string, object> values)
                : base(typeof(T))
            {
                this.values = values;
            }

            public static T With(string property, object value) => (T)new Holding<T>(new Dictionary<string, object> { { "get_" + property, value } }).GetTransparentProxy();

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                this.values.TryGetValue(call.MethodName, out var value);
                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }

        private static AsymmetricCipherKeyPair CreateKeys()
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            return generator.GenerateKeyPair();
        }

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
            var identities = new ObservableCollection<ICryptographicIdentity>(
                new[] { signing, distribution, expired }.Select(c => Holding<ICryptographicIdentity>.With("Certificate", new X509Certificate2(Convert.FromBase64String(c)))));

            var parts = typeof(IDeveloperProfileMatcher).Assembly;
            var catalog = new TypeCatalog(parts.GetType("Telerik.BlackDragon.Client.Mobile.iOS.Services.DeveloperProfileMatcher", true));
            using (var container = new CompositionContainer(catalog))
            {
                container.ComposeExportedValue(Holding<IMobileProvisionStoreService>.With("Provisions", provisions.ToObservableEnumerable()));
                container.ComposeExportedValue(Holding<ICryptographicIdentityStoreService>.With("Identities", identities.ToObservableEnumerable()));
                var matcher = container.GetExportedValue<IDeveloperProfileMatcher>();

                Assert.Equal(new[] { "dev", "dev, no identity", "store" }, matcher.Match("com.example.app").Select(p => p.Provision.Name).OrderBy(n => n));

                var best = matcher.GetBestMatchedDeveloperProfile("com.example.app", Enumerable.Empty<IMobileDevice>(), p => true);
                Assert.Equal("dev", best.Provision.Name);
                Assert.Equal(new X509Certificate2(Convert.FromBase64String(signing)), best.CryptographicIdentity.Certificate);

                var forTheStore = matcher.GetBestMatchedDeveloperProfile("com.example.app", Enumerable.Empty<IMobileDevice>(), p => p.ProvisionType != ProvisionType.Development);
                Assert.Equal("store", forTheStore.Provision.Name);

                Assert.Null(matcher.GetBestMatchedDeveloperProfile("org.unknown", Enumerable.Empty<IMobileDevice>(), p => true));
            }
        }
    }
}
