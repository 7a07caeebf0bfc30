/*
 * Reads simulator device definitions from JSON through DeviceDefinitionJsonConverter and checks
 * three things: the definitions embedded as shipped resources, the iOS status bar image and iPhone
 * 5 size that follow the shared SimulatorConfiguration, and the fallbacks for an entry the
 * converter does not know. Each definition is built by a SimulatorDeviceDefinitionFactory that
 * holds this test's configuration object. Changing that configuration after reading therefore
 * changes what the already-read definitions report, which two tests rely on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Simulator;
using Telerik.BlackDragon.Common.Data.MobileService;
using Xunit;

namespace Telerik.BlackDragon.Tests.Simulator
{
    /// <summary>
    /// Device skins as the simulator reads them from its device definitions files.
    /// </summary>
    public class DeviceDefinitionTests
    {
        /// <summary>
        /// Shared by every definition Read creates; the tests change its StatusBarStyle and
        /// FrameworkVersion after reading and watch the same definition answer differently.
        /// </summary>
        private readonly SimulatorConfiguration configuration = new SimulatorConfiguration { FrameworkVersion = new Version(3, 5, 0) };

        /// <summary>
        /// Other test classes call this on a new instance to get definitions built over that
        /// instance's configuration.
        /// </summary>
        internal List<ISimulatorDeviceDefinition> Read(string json)
        {
            var factory = new SimulatorDeviceDefinitionFactory { Configuration = this.configuration };
            // The converter, holding the factory, picks each array entry's concrete definition
            // type; ToList reads all entries at once rather than lazily.
            return JsonConvert.DeserializeObject<IEnumerable<ISimulatorDeviceDefinition>>(json, new DeviceDefinitionJsonConverter(factory)).ToList();
        }

        /// <summary>
        /// The resource name is "Content/" plus the file name in the simulator assembly; an unknown
        /// name gives a null stream, and the StreamReader constructor then throws.
        /// </summary>
        internal static string ReadShipped(string fileName)
        {
            var assembly = typeof(SimulatorDeviceDefinitionFactory).Assembly;
            using (var reader = new StreamReader(assembly.GetManifestResourceStream("Content/" + fileName)))
            {
                return reader.ReadToEnd();
            }
        }

        [Fact]
        public void ShippedDefinitionsGiveEachDeviceItsSkin()
        {
            // ToDictionary throws on a repeated Identifier, so the test also requires identifiers
            // to be unique across the default and custom files together.
            var devices = this.Read(ReadShipped("DefaultDeviceDefinitions.json")).Concat(this.Read(ReadShipped("CustomDeviceDefinitions.json"))).ToDictionary(x => x.Identifier);

            Assert.IsType<IPhone6SimulatorDeviceDefinition>(devices["IPhone6Simulator"]);
            Assert.Equal(DeviceType.iPadPro, devices["IPadProSimulator"].DeviceType);
            Assert.Equal(DevicePlatform.WP8, devices["WindowsPhoneSimulator"].DevicePlatform);
            Assert.Equal(DeviceType.Custom, devices["CustomAndroid7"].DeviceType);
            // Every device's current OS version must be one of its own supported versions.
            Assert.All(devices.Values, device => Assert.Contains(device.OsInfo.Version, device.SupportedOsVersions));

            var iPhone = devices["IPhoneSimulator"];
            Assert.Equal("Mozilla/5.0 (iPhone; CPU iPhone OS 8_0 like Mac OS X) AppleWebKit/536.26 (KHTML, like Gecko) Mobile/10A403", iPhone.OsInfo.UserAgent);
        }

        [Fact]
        public void IosStatusBarFollowsTheOsVersionAndStyle()
        {
            var iPhone = this.Read(ReadShipped("DefaultDeviceDefinitions.json")).Single(x => x.Identifier == "IPhoneSimulator");

            // With OS 7.0 the iOS 7 image wins even with BlackOpaque set; at 6.0 the image follows
            // the style, BlackOpaque giving the black one and Default the plain one.
            iPhone.OsInfo.Version = new Version(7, 0);
            this.configuration.StatusBarStyle = iOSStatusBarStyle.BlackOpaque;
            Assert.Equal("TitleBarHorizontal_ios7.png", iPhone.StatusBar.HorizontalImage);

            iPhone.OsInfo.Version = new Version(6, 0);
            Assert.Equal("TitleBarHorizontal_black.png", iPhone.StatusBar.HorizontalImage);

            this.configuration.StatusBarStyle = iOSStatusBarStyle.Default;
            Assert.Equal("TitleBarHorizontal.png", iPhone.StatusBar.HorizontalImage);
        }

        [Fact]
        public void OldFrameworksGetTheScaledIPhone5()
        {
            var iPhone5 = this.Read(ReadShipped("DefaultDeviceDefinitions.json")).Single(x => x.Identifier == "IPhone5Simulator");
            Assert.Equal(568, iPhone5.Size.ScreenHeight);

            // Lowering the framework version to 2.1.0 makes the same definition return the
            // IPhone5Scaled instance; Assert.Same checks identity, not equal values.
            this.configuration.FrameworkVersion = new Version(2, 1, 0);
            Assert.Same(SimulatorDeviceSizes.IPhone5Scaled, iPhone5.Size);
        }

        [Fact]
        public void AnUnknownDeviceIsCustomAndAnUnknownPlatformIsAndroid()
        {
            // The first entry names a platform the converter does not map and gives only a screen
            // width; the second uses lowercase "ios".
            var devices = this.Read("[{ \"Identifier\": \"Mine\", \"DevicePlatform\": \"Tizen\", \"DeviceSize\": { \"ScreenWidth\": 200 } }, { \"Identifier\": \"Other\", \"DevicePlatform\": \"ios\" }]");

            Assert.All(devices, device => Assert.IsType<CustomSimulatorDeviceDefinition>(device));
            // The unmapped platform falls back to Android with the Android image, keeps the given
            // width, and gets a status bar of zero height.
            Assert.Equal(DevicePlatform.Android, devices[0].DevicePlatform);
            Assert.Equal("android.png", devices[0].ImageUri);
            Assert.Equal(200, devices[0].Size.ScreenWidth);
            Assert.Equal(0, devices[0].StatusBar.Height);
        }
    }
}
