/*
 * Tests Cordova plugin support. The first test parses one plugin.xml descriptor into a plugin
 * model. The second writes that descriptor into plugin folders under a temporary root and
 * generates the plugin_list script for one platform. That script should list each enabled plugin's
 * modules, with the platform's own module used in place of a common module that has the same name.
 */
using System.IO;
using System.Linq;
using Telerik.BlackDragon.Common.CordovaPlugins;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;
using Xunit;

namespace Telerik.BlackDragon.Tests.Common
{
    public class CordovaPluginTests
    {
        /// <summary>
        /// The descriptor declares API_KEY both at the top level and under ios, lists ios before
        /// android, and has an empty blackberry10 platform. Its android js-module is named
        /// "Camera", the same as a common module.
        /// </summary>
        private const string PluginXml =
            "<plugin xmlns=\"http://apache.org/cordova/ns/plugins/1.0\" id=\"org.example.camera\" version=\"1.2.0\">" +
            "<name>Camera</name><description> Takes pictures </description><repo>https://example.test/camera.git</repo>" +
            "<preference name=\"API_KEY\"/><asset src=\"www/a.js\" target=\"a.js\"/>" +
            "<js-module src=\"www/camera.js\" name=\"Camera\"><clobbers target=\"navigator.camera\"/></js-module>" +
            "<js-module src=\"www/util.js\" name=\"Util\"/>" +
            "<platform name=\"ios\"><preference name=\"API_KEY\"/><preference name=\"APP_ID\"/>" +
            "<config-file target=\"config.xml\" parent=\"/*\"/><header-file src=\"src/ios/Camera.h\"/></platform>" +
            "<platform name=\"android\"><source-file src=\"src/android/Camera.java\" target-dir=\"src/org/example\"/>" +
            "<js-module src=\"www/android/camera.js\" name=\"Camera\"/></platform>" +
            "<platform name=\"blackberry10\"/></plugin>";

        [Fact]
        public void ReadsThePluginDescriptor()
        {
            var plugin = CordovaPluginXmlLoader.Parse(PluginXml);

            Assert.Equal("org.example.camera", plugin.Identifier);
            Assert.Equal("1.2.0", plugin.Version);
            Assert.Equal("Camera", plugin.Name);
            Assert.Equal("https://example.test/camera.git", plugin.Url);
            Assert.Equal(new[] { "a.js" }, plugin.Assets);
            // Preference names are collected from the top level and from the platforms, and each
            // appears once in first-seen order, even though API_KEY is declared twice.
            Assert.Equal(new[] { "API_KEY", "APP_ID" }, plugin.Variables);

            var platforms = plugin.Platforms.ToArray();
            // The empty blackberry10 element produces no entry, and Android is expected before iOS
            // even though the document lists ios first.
            Assert.Equal(new[] { DevicePlatform.Android, DevicePlatform.iOS }, platforms.Select(p => p.Platform).ToArray());
            var android = platforms[0];
            // A source file's Package comes from its target-dir attribute.
            Assert.Equal("src/org/example", android.SourceFiles.Single().Package);
            Assert.Equal("config.xml", platforms[1].ConfigFiles.Single().TargetFile);
            // Header files exist only on the iOS-specific properties, so the platform entry is
            // cast to reach them.
            Assert.Equal("src/ios/Camera.h", ((iOSSpecificProperties)platforms[1]).HeaderFiles.Single().File);
        }

        [Fact]
        public void ListsThePlatformModulesOfTheEnabledPluginsInPlaceOfTheCommonOnes()
        {
            var root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Both folders hold the same descriptor, so any difference in their output comes from
            // the folder name and the enabled list, not from the XML.
            Directory.CreateDirectory(Path.Combine(root, "org.example.camera"));
            File.WriteAllText(Path.Combine(root, "org.example.camera", "plugin.xml"), PluginXml);
            Directory.CreateDirectory(Path.Combine(root, "org.apache.cordova.console"));
            File.WriteAllText(Path.Combine(root, "org.apache.cordova.console", "plugin.xml"), PluginXml);

            // The enabled list mixes an id with an "@version" suffix, a bare id and an id that has
            // no folder. The entries found under plugins/org.example.camera show that the suffixed
            // id resolved to its folder.
            var script = new CordovaPluginsHelper(new FileSystemHelper()).GetPluginsJS(
                root, DevicePlatform.Android, new[] { "org.example.camera@1.2.0", "org.apache.cordova.console", "org.example.missing" });

            Assert.StartsWith("cordova.define('cordova/plugin_list'", script);
            // A module id is the plugin id joined with the module name. The android camera.js
            // replaces the common www/camera.js because the two share the name "Camera".
            Assert.Contains("\"file\":\"plugins/org.example.camera/www/android/camera.js\",\"id\":\"org.example.camera.Camera\"", script);
            Assert.Contains("\"file\":\"plugins/org.example.camera/www/util.js\"", script);
            Assert.DoesNotContain("www/camera.js", script);
            // Splitting on "file" gives one more piece than there are occurrences. Two entries
            // means the console folder and the missing plugin add none, and only camera.js and
            // util.js are listed.
            Assert.Equal(2, script.Split(new[] { "\"file\"" }, System.StringSplitOptions.None).Length - 1);
        }
    }
}
