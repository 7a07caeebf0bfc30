/*
 * Builds a minimal provisioning plist with chosen entitlement and device keys, places it between
 * leading and trailing bytes, and calls the non-public ProvisionParser.TryParse by reflection to
 * read back the ProvisionType it derives.
 */
using System.Reflection;
using System.Text;
using Telerik.BlackDragon.Client.Mobile.iOS;
using Telerik.BlackDragon.Common.Data.MobileService;
using Xunit;

namespace Telerik.BlackDragon.Tests.Devices
{
    /// <summary>
    /// The type a mobile provision is given when it is imported, from its debugging entitlement,
    /// its device list and whether it provisions all devices.
    /// </summary>
    public class ProvisionParserTests
    {
        private static ProvisionType Parse(bool getTaskAllow, string devices, bool allDevices)
        {
            // A null devices value leaves the ProvisionedDevices key out entirely, and
            // ProvisionsAllDevices is added only when allDevices is true, so the cases differ only
            // in these keys and get-task-allow.
            string plist = "<plist version=\"1.0\"><dict>"
                + "<key>UUID</key><string>2a4f8c1e-3b5d-4e6f-8a9b-0c1d2e3f4a5b</string>"
                + "<key>Name</key><string>profile</string>"
                + "<key>ExpirationDate</key><date>2030-01-01T00:00:00Z</date>"
                + "<key>ApplicationIdentifierPrefix</key><array><string>ABCDE12345</string></array>"
                + "<key>Entitlements</key><dict><key>application-identifier</key><string>ABCDE12345.com.example.app</string>"
                + "<key>get-task-allow</key>" + (getTaskAllow ? "<true/>" : "<false/>") + "</dict>"
                + (devices == null ? string.Empty : "<key>ProvisionedDevices</key><array><string>" + devices + "</string></array>")
                + (allDevices ? "<key>ProvisionsAllDevices</key><true/>" : string.Empty)
                + "<key>DeveloperCertificates</key><array/>"
                + "</dict></plist>";
            // The plist sits between bytes that are not XML, so TryParse can succeed only by
            // finding the plist inside the buffer.
            byte[] signed = Encoding.ASCII.GetBytes("0\u0080\u0006signature" + plist + "\u00a0\u0080trailer");

            var parser = typeof(Provision).Assembly.GetType("Telerik.BlackDragon.Server.Services.MobileProvisionStoreService.ProvisionParser");
            // TryParse has an out parameter, and Invoke writes its value back into arguments[1].
            var arguments = new object[] { signed, null };
            Assert.True((bool)parser.GetMethod("TryParse", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, arguments));
            var data = (ProvisionData)arguments[1];
            // The identifier comes back without the ABCDE12345 prefix that the entitlement puts in
            // front of it.
            Assert.Equal("com.example.app", data.ApplicationIdentifier);
            return data.ProvisionType;
        }

        [Fact]
        public void EachKindOfProfileGetsItsType()
        {
            // get-task-allow true with a device list gives Development; false with a device list
            // gives AdHoc; false with neither key gives AppStore; false with ProvisionsAllDevices
            // gives Enterprise.
            Assert.Equal(ProvisionType.Development, Parse(getTaskAllow: true, devices: "device-1", allDevices: false));
            Assert.Equal(ProvisionType.AdHoc, Parse(getTaskAllow: false, devices: "device-1", allDevices: false));
            Assert.Equal(ProvisionType.AppStore, Parse(getTaskAllow: false, devices: null, allDevices: false));
            Assert.Equal(ProvisionType.Enterprise, Parse(getTaskAllow: false, devices: null, allDevices: true));
        }
    }
}
