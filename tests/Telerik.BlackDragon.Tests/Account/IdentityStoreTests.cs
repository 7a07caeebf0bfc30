/*
 * Tests the cryptographic identity store against a LocalServer, with this class's Answer method
 * acting as the server. Each test builds the store from the server's container and awaits its load
 * or import calls under LocalServer.Within. It then checks the lists the store kept and, for the
 * import, the request line the server recorded. Each answer carries a self-signed PEM certificate
 * made from a new RSA key, except the imported one. That one uses requestedKey, so its unique name
 * matches one of the listed signing requests.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Telerik.BlackDragon.Client.Security;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Services.Implementation;
using Telerik.BlackDragon.Common.Cryptography;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.IdentityStoreService;
using Xunit;

namespace Telerik.BlackDragon.Tests.Account
{
    /// <summary>
    /// The signing identities of the account and the user, and signing requests completed by their certificates,
    /// kept by the identity store against a server this test starts on 127.0.0.1.
    /// </summary>
    [Collection("ServiceLocator")]
    public class IdentityStoreTests : IDisposable
    {
        /// <summary>
        /// One generator shared by key generation and certificate signing.
        /// </summary>
        private static readonly SecureRandom Random = new SecureRandom();

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own key. Answer uses it
        /// both for the matching signing request and for the certificate the import returns, which
        /// ties the two together.
        /// </summary>
        private readonly AsymmetricCipherKeyPair requestedKey = NewKey();
        private readonly LocalServer server;

        public IdentityStoreTests()
        {
            // A null file dialog service is exported so the container can satisfy that import of
            // the composed parts.
            this.server = new LocalServer(this.Answer, typeof(CryptographicIdentityStoreService));
            this.server.Container.ComposeExportedValue<IFileDialogService>(null);
        }

        /// <summary>
        /// Resolved from the container on each access; the tests cast it to
        /// ICryptographicIdentityStoreService to read the lists it keeps.
        /// </summary>
        private ICryptographicIdentityManagementService Store => this.server.Container.GetExportedValue<ICryptographicIdentityManagementService>();

        public void Dispose()
        {
            this.server.Dispose();
        }

        /// <summary>
        /// A new 1024-bit RSA key pair drawn from the shared generator.
        /// </summary>
        private static AsymmetricCipherKeyPair NewKey()
        {
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(Random, 1024));
            return generator.GenerateKeyPair();
        }

        /// <summary>
        /// Self-signed: issuer and subject are both CN=name, and the key signs its own certificate
        /// with SHA-256 and RSA. It is valid from a day before now to a year after, and returned as
        /// PEM text.
        /// </summary>
        private static string Certificate(string name, AsymmetricCipherKeyPair key)
        {
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.One);
            generator.SetIssuerDN(new X509Name("CN=" + name));
            generator.SetSubjectDN(new X509Name("CN=" + name));
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddYears(1));
            generator.SetPublicKey(key.Public);
            return PemHelper.Encode(generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", key.Private, Random)));
        }

        /// <summary>
        /// The JSON of one identity entry, which Answer wraps in brackets to form a one-item list.
        /// </summary>
        private static string Identity(string alias, AsymmetricCipherKeyPair key)
        {
            return JsonConvert.SerializeObject(new CryptographicIdentityData { Alias = alias, Certificate = Certificate(alias, key) });
        }

        private Tuple<int, string> Answer(HttpListenerRequest request)
        {
            // Routes on method and path only; AbsolutePath drops the query, so the import POST
            // carrying importType and password still matches.
            switch (request.HttpMethod + " " + request.Url.AbsolutePath)
            {
                case "GET /api/account/identityStore/identities":
                    // Account scope answers Team and user scope answers Mine, each with a fresh
                    // key.
                    return Tuple.Create(200, "[" + Identity("Team", NewKey()) + "]");
                case "GET /api/identityStore/identities":
                    return Tuple.Create(200, "[" + Identity("Mine", NewKey()) + "]");
                case "GET /api/identityStore/certificationRequests":
                    // The server may spell the key's name in either case.
                    var requested = CertificateHelper.GenerateUniqueName(this.requestedKey.Public).ToUpperInvariant();
                    // Two pending requests: the first carries requestedKey's unique name and the
                    // second matches no key used here, so only the first can be completed by the
                    // import.
                    return Tuple.Create(200, JsonConvert.SerializeObject(new[]
                    {
                        new CertificateRequestData { UniqueName = requested, Subject = "CN=Requested" },
                        new CertificateRequestData { UniqueName = "0badc0de", Subject = "CN=Other" },
                    }));
                case "POST /api/identityStore/identities":
                    // Whatever the uploaded body, the import answers with an identity whose
                    // certificate holds requestedKey's public key.
                    return Tuple.Create(200, "[" + Identity("Requested", this.requestedKey) + "]");
                default:
                    // Any other route gets 404 with no body.
                    return Tuple.Create(404, (string)null);
            }
        }

        [Fact]
        public async Task TheAccountIdentitiesAndTheUsersOwnAreListedWithTheirCertificates()
        {
            // Within fails the test if the load takes over 20 seconds.
            await LocalServer.Within(this.Store.LoadIdentitiesAsync());

            var identities = ((ICryptographicIdentityStoreService)this.Store).Identities.ToArray();
            // Account identities come before the user's own.
            Assert.Equal(new[] { "Team", "Mine" }, identities.Select(identity => identity.Alias));
            Assert.Equal(new[] { SettingsScope.Account, SettingsScope.User }, identities.Select(identity => identity.SettingsScope).ToArray());
            Assert.Equal("CN=Mine", identities[1].Certificate.Subject);
        }

        [Fact]
        public async Task AnImportedCertificateCompletesTheRequestMadeForItsKey()
        {
            var store = (ICryptographicIdentityStoreService)this.Store;
            await LocalServer.Within(this.Store.LoadCertificateRequestsAsync());

            // The one-byte stream is only a body to upload; the server ignores it and answers with
            // the Requested identity.
            await LocalServer.Within(store.ImportCertificateAsync(new MemoryStream(new byte[] { 1 })));

            // The request whose unique name matches the imported certificate's key is removed, and
            // the other stays.
            Assert.Equal(new[] { "CN=Other" }, store.CertificateRequests.Select(request => request.Subject));
            Assert.Equal(new[] { "Requested" }, store.Identities.Select(identity => identity.Alias));
            // Received holds method plus path and query, so this checks the import type and the
            // empty password sent in the query.
            Assert.Contains("POST /api/identityStore/identities?importType=X509Certificate&password=", this.server.Received);
        }
    }
}
