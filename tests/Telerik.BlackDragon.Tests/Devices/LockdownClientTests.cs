/*
 * Runs the lockdown client against a fake device that answers plist requests by their Request key.
 * StartSession succeeds or fails with a chosen error, and Pair is always refused as
 * PasswordProtected. GetValue returns fixed values, and StartService points the client at a second
 * fake port that serves the installation proxy. The tests check three things: a session carries
 * the pair record's host ID and reaches the installation proxy; an unknown host on a locked device
 * sends a full pair record and then fails as locked; and session SSL works only with a device
 * certificate issued from the same record's root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using CE.iPhone.PList;
using iMobileDeviceSharp;
using iMobileDeviceSharp.Lockdown;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Xunit;

namespace Telerik.BlackDragon.Tests.Devices
{
    public class LockdownClientTests
    {
        /// <summary>
        /// This is the port the fake StartService reply names, and the second fake listens on it.
        /// </summary>
        private const ushort InstallProxyPort = 49200;

        /// <summary>
        /// A lockdown peer: answers each request by its Request key and records them. With a certificate it turns on
        /// session SSL after StartSession and serves the rest over it.
        /// </summary>
        private static void ServeLockdown(FakeDevice device, List<PListDict> requests, string startSessionError = null, X509Certificate2 sslCertificate = null)
        {
            device.Serve(LockdownClient.LockdownPort, stream =>
            {
                PListDict request;
                // Reads until ReadPList returns null, so one connection serves the whole session.
                while ((request = FakeDevice.ReadPList(stream)) != null)
                {
                    lock (requests) { requests.Add(request); }
                    // Every response echoes the Request key, and requests with no case below get
                    // only that echo.
                    var response = new PListDict { { "Request", request.GetValue<string>("Request") } };
                    switch (request.GetValue<string>("Request"))
                    {
                        case "StartSession":
                            // With an error set, the reply has no SessionID, so the SSL switch
                            // below is skipped.
                            if (startSessionError != null)
                            {
                                response.Add("Error", startSessionError);
                                break;
                            }
                            response.Add("SessionID", "S-1");
                            // SSL is asked for exactly when a certificate was given.
                            response.Add("EnableSessionSSL", new PListBool(sslCertificate != null));
                            break;
                        case "Pair":
                            // Every Pair request is refused, and the locked-device test relies on
                            // that.
                            response.Add("Error", "PasswordProtected");
                            break;
                        case "GetValue":
                            // DevicePublicKey comes back as data and any other key as a string
                            // built from its name. For example, DeviceName gives "iPhone of
                            // DeviceName".
                            response.Add("Value", request.GetValue<string>("Key") == "DevicePublicKey"
                                ? (IPListElement)new PListData(new byte[] { 1, 2, 250 })
                                : new PListString("iPhone of " + request.GetValue<string>("Key")));
                            break;
                        case "StartService":
                            response.Add("Port", new PListInteger(InstallProxyPort));
                            break;
                    }
                    FakeDevice.WritePList(stream, response);
                    // The StartSession reply is written in plain form first, and only then does
                    // the connection switch to SSL.
                    if (sslCertificate != null && response.ContainsKey("SessionID"))
                    {
                        var ssl = new SslStream(stream);
                        ssl.AuthenticateAsServer(sslCertificate);
                        // Every later read and write on this connection goes through the SSL
                        // stream.
                        stream = ssl;
                    }
                }
            });
        }

        [Fact]
        public async Task LockdownSessionStartsTheInstallationProxyAndListsApplications()
        {
            var requests = new List<PListDict>();
            using (var device = new FakeDevice())
            {
                ServeLockdown(device, requests);
                // Answers a single request. Status is Complete only when Command is Lookup, and
                // any other command gets Unexpected.
                device.Serve(InstallProxyPort, stream =>
                {
                    var lookup = FakeDevice.ReadPList(stream);
                    var result = new PListDict
                    {
                        { "com.example.one", new PListDict { { "CFBundleIdentifier", "com.example.one" } } },
                        { "com.example.two", new PListDict { { "CFBundleIdentifier", "com.example.two" } } }
                    };
                    FakeDevice.WritePList(stream, new PListDict
                    {
                        { "Status", lookup.GetValue<string>("Command") == "Lookup" ? "Complete" : "Unexpected" },
                        { "LookupResult", result }
                    });
                });

                // Only the host ID is set, since this session never turns on SSL.
                var record = new PairRecord { HostId = "HOST-1" };
                using (var lockdown = await LockdownClient.CreateAndStartSessionAsync(device, record))
                {
                    Assert.Equal("iPhone of DeviceName", await lockdown.GetValueAsync<string>("DeviceName"));
                    Assert.Equal(new byte[] { 1, 2, 250 }, await lockdown.GetValueAsync<byte[]>("DevicePublicKey"));

                    using (var installationProxy = await lockdown.GetInstallationProxyClientAsync(device))
                    {
                        var applications = await installationProxy.LookupApplicationsAsync();
                        // The results are sorted before comparing, so their order does not matter.
                        Assert.Equal(new[] { "com.example.one", "com.example.two" },
                            applications.Select(a => a.GetValue<string>("CFBundleIdentifier")).OrderBy(id => id));
                    }

                    await lockdown.StopCurrentSessionAsync();
                }
            }

            // StartSession must carry the record's host ID, StartService must name the
            // installation proxy, and the last request, from stopping the session, must carry
            // session ID S-1.
            var start = requests.First(r => r.GetValue<string>("Request") == "StartSession");
            Assert.Equal("HOST-1", start.GetValue<string>("HostID"));
            Assert.Equal("com.apple.mobile.installation_proxy", requests.Single(r => r.GetValue<string>("Request") == "StartService").GetValue<string>("Service"));
            Assert.Equal("S-1", requests.Last().GetValue<string>("SessionID"));
        }

        [Fact]
        public async Task UnknownHostOnALockedDevicePairsAndFailsAsLocked()
        {
            var requests = new List<PListDict>();
            using (var device = new FakeDevice())
            {
                ServeLockdown(device, requests, startSessionError: "InvalidHostID");
                var record = PairRecord.GenerateNew();
                // The device certificate comes from the record's own root public key, which fills
                // the pair record that Pair sends.
                record.PopulateDeviceCertificate(record.RootCertificate.GetPublicKey());

                // StartSession fails with InvalidHostID, a Pair request follows and is refused as
                // PasswordProtected, and the client then throws DeviceLockedException.
                await Assert.ThrowsAsync<DeviceLockedException>(() => LockdownClient.CreateAndStartSessionAsync(device, record));
            }

            var pair = (PListDict)requests.Single(r => r.GetValue<string>("Request") == "Pair")["PairRecord"];
            // The Pair payload holds exactly these four keys.
            Assert.Equal(new[] { "DeviceCertificate", "HostCertificate", "HostID", "RootCertificate" }, pair.Keys.OrderBy(k => k));
            // The device certificate is sent as PEM text in ASCII bytes.
            Assert.StartsWith("-----BEGIN CERTIFICATE-----", System.Text.Encoding.ASCII.GetString(pair.GetValue<byte[]>("DeviceCertificate")));
        }

        [Fact]
        public async Task SessionSslTrustsOnlyADeviceCertificateIssuedByThePairRecordsRoot()
        {
            // A 1024-bit RSA key pair serves as the device's key in this test.
            var generator = new RsaKeyPairGenerator();
            generator.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            var deviceKey = generator.GenerateKeyPair();
            var record = PairRecord.GenerateNew();
            record.PopulateDeviceCertificate(deviceKey.Public);
            // A second record with its own root certifies the same device key, so the two
            // certificates share a key but not an issuer.
            var otherHost = PairRecord.GenerateNew();
            otherHost.PopulateDeviceCertificate(deviceKey.Public);
            // Each presented certificate joins the issuer's device certificate to the device
            // private key, which SslStream needs in order to act as server.
            Func<PairRecord, X509Certificate2> presented = issuer => new X509Certificate2(issuer.DeviceCertificate.GetEncoded())
                .CopyWithPrivateKey(DotNetUtilities.ToRSA((RsaPrivateCrtKeyParameters)deviceKey.Private));

            using (var device = new FakeDevice())
            {
                ServeLockdown(device, new List<PListDict>(), sslCertificate: presented(record));
                using (var lockdown = await LockdownClient.CreateAndStartSessionAsync(device, record))
                {
                    // This GetValue runs over SSL, and it succeeds because the certificate comes
                    // from the record's own root.
                    Assert.Equal("iPhone of DeviceName", await lockdown.GetValueAsync<string>("DeviceName"));
                }
            }

            using (var device = new FakeDevice())
            {
                ServeLockdown(device, new List<PListDict>(), sslCertificate: presented(otherHost));
                // Starting the session still succeeds, because the failure only shows on the first
                // request after SSL is switched on.
                using (var lockdown = await LockdownClient.CreateAndStartSessionAsync(device, record))
                {
                    // The certificate from the other root is refused with an
                    // AuthenticationException.
                    await Assert.ThrowsAsync<AuthenticationException>(() => lockdown.GetValueAsync<string>("DeviceName"));
                }
            }
        }
    }
}
