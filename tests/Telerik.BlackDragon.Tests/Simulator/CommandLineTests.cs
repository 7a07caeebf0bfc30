/*
 * Tests the simulator's command-line parsing and the configuration built from it. Start prepends a
 * program name, parses with TryParseArguments and passes the result to
 * SimulatorConfigurationFactory. The tests show the factory choosing between a local project
 * folder and a remote URL: the folder wins when it holds a .abproject, and the URL is kept only
 * when it is absolute.
 */
using System;
using System.IO;
using System.Linq;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Simulator;
using Telerik.BlackDragon.Common.Data.MobileService;
using Xunit;

namespace Telerik.BlackDragon.Tests.Simulator
{
    /// <summary>
    /// The simulator program's start: its command line becomes the simulator configuration.
    /// </summary>
    [Collection("Process-wide state")]
    public class CommandLineTests : IDisposable
    {
        /// <summary>
        /// A unique name for each test instance, so no folder left by another run is picked up;
        /// Dispose deletes it.
        /// </summary>
        private readonly string projectFolder = Path.Combine(Path.GetTempPath(), "sim-cmd-" + Guid.NewGuid().ToString("N"));

        public CommandLineTests()
        {
            Directory.CreateDirectory(this.projectFolder);
            // Points the package cache at the test folder, with the -sim suffix, before any
            // configuration is built.
            Telerik.BlackDragon.Client.PackageCacheHelper.Initialize(this.projectFolder, "-sim", true);
        }

        public void Dispose()
        {
            Directory.Delete(this.projectFolder, true);
        }

        private static SimulatorConfiguration Start(params string[] args)
        {
            var arguments = new CommandLineArguments();
            string errorMessage;
            // A parse failure fails the test and reports the parser's own message.
            Assert.True(CommandLineArgumentsHelper.TryParseArguments(new[] { "simulator.exe" }.Concat(args).ToArray(), arguments, out errorMessage), errorMessage);
            return SimulatorConfigurationFactory.CreateConfiguration(arguments);
        }

        [Fact]
        public void LocalProjectArgumentsBecomeTheConfiguration()
        {
            // An empty JSON project file is enough for the folder to count as a local project.
            File.WriteAllText(Path.Combine(this.projectFolder, ".abproject"), "{}");

            // --unknown x is accepted and ignored, so an unrecognized option does not fail the
            // parse.
            var configuration = Start(
                "--basePath", this.projectFolder, "--baseUrl", "http://127.0.0.1/app", "--indexFileName", "index.html",
                "--frameworkVersion", "3.5.0", "--orientations", "Portrait;Landscape", "--supportedPlatforms", "ios;Android;Tizen",
                "--plugins", "org.apache.cordova.camera; com.example.plugin", "--statusBar", "blackopaque", "--featureTracking", "--unknown", "x");

            Assert.Equal(this.projectFolder, configuration.BasePath);
            // With a local project present, the base URL is dropped even though it is well formed.
            Assert.Null(configuration.BaseUrl);
            Assert.Equal("index.html", configuration.IndexFileName);
            Assert.Equal(new Version(3, 5, 0), configuration.FrameworkVersion);
            Assert.Equal(MobileInterfaceOrientations.Portrait | MobileInterfaceOrientations.Landscape, configuration.Orientations);
            // Platform names match regardless of case, and Tizen is left out of the supported
            // list.
            Assert.Equal(new[] { DevicePlatform.iOS, DevicePlatform.Android }, configuration.SupportedPlatforms.ToArray());
            // The plugin list is split on semicolons and each entry is trimmed.
            Assert.Equal(new[] { "org.apache.cordova.camera", "com.example.plugin" }, configuration.Plugins);
            Assert.Equal(iOSStatusBarStyle.BlackOpaque, configuration.StatusBarStyle);
            // No --framework option was given, so the default framework is used.
            Assert.Equal(CommandLineArguments.DefaultFramework, configuration.Framework);
            Assert.True(configuration.IsFeatureTrackingEnabled);
            Assert.False(configuration.IsExceptionTrackingEnabled);
            Assert.True(configuration.HasValidStartupInfo());
        }

        [Fact]
        public void WithoutAProjectFileTheRemoteUrlIsUsedWhenWellFormed()
        {
            var remote = Start("--basePath", this.projectFolder, "--baseUrl", "http://127.0.0.1/app", "--indexFileName", "start/index.html");
            // This folder has no .abproject, so the base path is dropped and the remote URL is
            // used instead.
            Assert.Null(remote.BasePath);
            Assert.Equal("http://127.0.0.1/app", remote.BaseUrl);
            Assert.Equal("http://127.0.0.1/app/start/index.html", remote.GetIndexFileUrl());

            // A relative base URL is no remote source either, so the simulator asks for a project.
            var neither = Start("--baseUrl", "app", "--indexFileName", "index.html");
            Assert.Null(neither.BasePath);
            Assert.Null(neither.BaseUrl);
            Assert.False(neither.HasValidStartupInfo());
            // Missing options fall back to no orientations and to the minimum supported framework
            // version.
            Assert.Equal(MobileInterfaceOrientations.None, neither.Orientations);
            Assert.Equal(Telerik.BlackDragon.Common.CordovaPlugins.CordovaVersionsMetadataExtensions.MinimumSupportedVersion, neither.FrameworkVersion);
        }

        [Fact]
        public void AMalformedValueFailsTheParseWithAMessage()
        {
            var arguments = new CommandLineArguments();
            string errorMessage;

            Assert.False(CommandLineArgumentsHelper.TryParseArguments(new[] { "simulator.exe", "--statusBar", "purple" }, arguments, out errorMessage));
            // The message names the option that failed.
            Assert.Contains("statusBar", errorMessage);
        }
    }
}
