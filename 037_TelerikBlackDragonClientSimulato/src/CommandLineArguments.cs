using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommandLine;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common.CordovaPlugins;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Simulator
{
    /// <summary>
    /// The simulator program's command line, as Visual Studio starts it: "--name value" pairs. Lists
    /// (plugins, platforms, assembly folders, orientations) are one value each, separated by ';'.
    /// </summary>
    public class CommandLineArguments : ICommandLineArguments
    {
        /// <summary>
        /// The framework a project runs on when the command line names none.
        /// </summary>
        public const string DefaultFramework = "Cordova";

        private static readonly char[] ListSeparators = { ';' };

        [Option("basePath")]
        public string BasePath { get; set; }

        [Option("baseUrl")]
        public string BaseUrl { get; set; }

        [Option("indexFileName")]
        public string IndexFileName { get; set; }

        [Option("configuration")]
        public string Configuration { get; set; }

        [Option("orientations")]
        public string Orientations { get; set; }

        [Option("statusBar")]
        public iOSStatusBarStyle StatusBar { get; set; }

        [Option("framework")]
        public string Framework { get; set; }

        [Option("frameworkVersion")]
        public string FrameworkVersion { get; set; }

        [Option("applicationIdentifier")]
        public string ApplicationIdentifier { get; set; }

        [Option("applicationVersion")]
        public string ApplicationVersion { get; set; }

        [Option("featureTracking")]
        public bool IsFeatureTrackingEnabled { get; set; }

        [Option("exceptionTracking")]
        public bool IsExceptionTrackingEnabled { get; set; }

        [Option("analyticsAccountCode")]
        public string AnalyticsAccountCode { get; set; }

        [Option("corePluginsPath")]
        public string CorePluginsPath { get; set; }

        [Option("plugins")]
        public string Plugins { get; set; }

        [Option("supportedPlatforms")]
        public string SupportedPlatforms { get; set; }

        [Option("assemblyPaths")]
        public string AssemblyPaths { get; set; }

        [Option("cacheFolder")]
        public string CacheFolder { get; set; }

        public IParserState LastParserState { get; set; }

        public string ActualFramework
        {
            get { return string.IsNullOrEmpty(this.Framework) ? DefaultFramework : this.Framework; }
        }

        /// <summary>
        /// The framework version a project runs on when the command line names none (or a malformed one): the oldest
        /// Cordova version the client supports.
        /// </summary>
        public Version ActualFrameworkVersion
        {
            get { return this.ParsedFrameworkVersion ?? CordovaVersionsMetadataExtensions.MinimumSupportedVersion; }
        }

        /// <summary>
        /// A relative path is taken from the program's folder. When the command line names none, the core plugins
        /// folder is the simulator's own plugin cache (the cache must be initialized first).
        /// </summary>
        public string ActualCorePluginsPath
        {
            get
            {
                if (string.IsNullOrEmpty(this.CorePluginsPath))
                {
                    return PackageCacheHelper.GetCachePath("Plugins");
                }

                return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, this.CorePluginsPath));
            }
        }

        /// <summary>
        /// Null when the version is missing or malformed.
        /// </summary>
        public Version ParsedFrameworkVersion
        {
            get
            {
                Version version;
                return Version.TryParse(this.FrameworkVersion, out version) ? version : null;
            }
        }

        /// <summary>
        /// Names that are not orientations are skipped; none at all gives None.
        /// </summary>
        public MobileInterfaceOrientations ParsedOrientations
        {
            get
            {
                return ParseEnums<MobileInterfaceOrientations>(this.Orientations)
                    .Aggregate(MobileInterfaceOrientations.None, (all, one) => all | one);
            }
        }

        public IEnumerable<string> ParsedPlugins
        {
            get { return SplitList(this.Plugins); }
        }

        /// <summary>
        /// Platform names are matched ignoring case; unknown names are skipped. A command line that names no
        /// platforms (a start without a project) supports every platform, so every device is offered.
        /// </summary>
        public IEnumerable<DevicePlatform> ParsedSupportedPlatforms
        {
            get
            {
                return string.IsNullOrEmpty(this.SupportedPlatforms)
                    ? EnumHelper.GetValues<DevicePlatform>()
                    : ParseEnums<DevicePlatform>(this.SupportedPlatforms);
            }
        }

        public IEnumerable<string> ParsedAssemblyPaths
        {
            get { return SplitList(this.AssemblyPaths); }
        }

        private static string[] SplitList(string value)
        {
            return (value ?? string.Empty).Split(ListSeparators, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x.Length > 0).ToArray();
        }

        private static IEnumerable<T> ParseEnums<T>(string value) where T : struct
        {
            var result = new List<T>();
            foreach (var name in SplitList(value))
            {
                T parsed;
                if (Enum.TryParse(name, true, out parsed) && Enum.IsDefined(typeof(T), parsed))
                {
                    result.Add(parsed);
                }
            }

            return result;
        }
    }
}
