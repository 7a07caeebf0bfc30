using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CE.iPhone.PList;
using iMobileDeviceSharp;
using iMobileDeviceSharp.Lockdown;
using Xunit;

namespace Telerik.BlackDragon.Tests.Devices
{
    public class LockdownClientTests
    {
        /// <summary>
        /// StartService replies with this port, and the installation proxy handler is served under
        /// the same number so the client reaches it.
        /// </summary>
        private const ushort InstallProxyPort = 49200;

        /// <summary>
        /// A lockdown peer without session SSL: answers each request by its Request key and records them.
        /// </summary>
        private static void ServeLockdown(FakeDevice device, List<PListDict> requests, string startSessionError = null)
        {
            // Loops on one connection until the client closes, so a whole session with several
            // requests runs over it.
            device.Serve(LockdownClient.LockdownPort, stream =>
            {
                PListDict request;
                while ((request = FakeDevice.ReadPList(stream)) != null)
                {
                    // The handler runs on a pool thread while the test thread owns the list.
                    lock (requests) { requests.Add(request); }
                    // Every reply echoes the Request value; requests with no case below get only
                    // this echo.
                    var response = new PListDict { { "Request", request.GetValue<string>("Request") } };
                    switch (request.GetValue<string>("Request"))
                    {
                        case "StartSession":
                            // With an error given, StartSession fails with it and returns no
                            // session; the second test drives pairing this way.
                            if (startSessionError != null)
                            {
                                response.Add("Error", startSessionError);
                                break;
                            }
                            response.Add("SessionID", "S-1");
                            // SSL is turned off so the session goes on over the plain socket.
                            response.Add("EnableSessionSSL", new PListBool(false));
                            break;
                        case "Pair":
                            // Pair always fails as PasswordProtected, which the second test
                            // expects to come out as DeviceLockedException.
                            response.Add("Error", "PasswordProtected");
                            break;
                        case "GetValue":
                            // DevicePublicKey comes back as data; any other key as a string built
                            // from the key, e.g. DeviceName gives "iPhone of DeviceName".
                            response.Add("Value", request.GetValue<string>("Key") == "DevicePublicKey"
                                ? (IPListElement)new PListData(new byte[] { 1, 2, 250 })
                                : new PListString("iPhone of " + request.GetValue<string>("Key")));
                            break;
                        case "StartService":
                            response.Add("Port", new PListInteger(InstallProxyPort));
                            break;
                    }
                    FakeDevice.WritePList(stream, response);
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
                // Answers one request; Status is Complete only when the command was Lookup.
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

                var record = new PairRecord { HostId = "HOST-1" };
                using (var lockdown = await LockdownClient.CreateAndStartSessionAsync(device, record))
                {
                    Assert.Equal("iPhone of DeviceName", await lockdown.GetValueAsync<string>("DeviceName"));
                    Assert.Equal(new byte[] { 1, 2, 250 }, await lockdown.GetValueAsync<byte[]>("DevicePublicKey"));

                    using (var installationProxy = await lockdown.GetInstallationProxyClientAsync(device))
                    {
                        var applications = await installationProxy.LookupApplicationsAsync();
                        Assert.Equal(new[] { "com.example.one", "com.example.two" },
                            applications.Select(a => a.GetValue<string>("CFBundleIdentifier")).OrderBy(id => id));
                    }

                    await lockdown.StopCurrentSessionAsync();
                }
            }

            // StartSession must carry the record's HostId.
            var start = requests.First(r => r.GetValue<string>("Request") == "StartSession");
            Assert.Equal("HOST-1", start.GetValue<string>("HostID"));
            Assert.Equal("com.apple.mobile.installation_proxy", requests.Single(r => r.GetValue<string>("Request") == "StartService").GetValue<string>("Service"));
            // The last request is the stop, and it must still carry the SessionID that
            // StartSession handed out.
            Assert.Equal("S-1", requests.Last().GetValue<string>("SessionID"));
        }

        [Fact]
        public async Task UnknownHostOnALockedDevicePairsAndFailsAsLocked()
        {
            var requests = new List<PListDict>();
            using (var device = new FakeDevice())
            {
                ServeLockdown(device, requests, startSessionError: "InvalidHostID");
                // A fresh record is refused as InvalidHostID, so the client is expected to Pair,
                // and Pair fails as PasswordProtected.
                var record = PairRecord.GenerateNew();
                record.PopulateDeviceCertificate(record.RootCertificate.GetPublicKey());

                await Assert.ThrowsAsync<DeviceLockedException>(() => LockdownClient.CreateAndStartSessionAsync(device, record));
            }

            var pair = (PListDict)requests.Single(r => r.GetValue<string>("Request") == "Pair")["PairRecord"];
            // The pair record sent holds exactly these four keys, compared sorted.
            Assert.Equal(new[] { "DeviceCertificate", "HostCertificate", "HostID", "RootCertificate" }, pair.Keys.OrderBy(k => k));
            // The device certificate is sent as PEM text.
            Assert.StartsWith("-----BEGIN CERTIFICATE-----", System.Text.Encoding.ASCII.GetString(pair.GetValue<byte[]>("DeviceCertificate")));
        }
    }
}
