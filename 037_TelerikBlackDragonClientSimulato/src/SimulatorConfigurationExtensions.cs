/*
 * Classifies a simulator configuration by where the app lives and builds the start URL from that.
 * A non-empty BasePath marks a local project, a non-empty BaseUrl a remote one, and startup is
 * valid with either. The index URL joins a prefix with IndexFileName or "index.html"; the prefix
 * is the fixed local scheme when BasePath is set and BaseUrl otherwise.
 */
using System.IO;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common;

namespace Telerik.BlackDragon.Client.Simulator
{
    public static class SimulatorConfigurationExtensions
    {
        public static string GetActiveProjectName(this SimulatorConfiguration simulatorConfiguration)
        {
            if (IsLocalFileSystemProject(simulatorConfiguration))
            {
                // Takes the last path segment: "C:\Projects\MyApp" gives "MyApp", but a trailing
                // separator gives "".
                return Path.GetFileName(simulatorConfiguration.BasePath);
            }

            return string.Empty;
        }

        public static bool IsLocalFileSystemProject(this SimulatorConfiguration simulatorConfiguration)
        {
            return !string.IsNullOrEmpty(simulatorConfiguration.BasePath);
        }

        public static bool IsRemoteWebServerProject(this SimulatorConfiguration simulatorConfiguration)
        {
            return !string.IsNullOrEmpty(simulatorConfiguration.BaseUrl);
        }

        public static bool HasValidStartupInfo(this SimulatorConfiguration simulatorConfiguration)
        {
            return IsLocalFileSystemProject(simulatorConfiguration) || IsRemoteWebServerProject(simulatorConfiguration);
        }

        public static string GetIndexFileUrl(this SimulatorConfiguration simulatorConfiguration)
        {
            var baseUrlPrefix = GetBaseUrlPrefix(simulatorConfiguration);
            var indexFile = GetIndexFileName(simulatorConfiguration);

            return UrlHelper.Combine(baseUrlPrefix, indexFile);
        }

        private static string GetBaseUrlPrefix(this SimulatorConfiguration simulatorConfiguration)
        {
            // BasePath wins when both are set, so BaseUrl is ignored for a project that is local
            // and remote at once.
            if (IsLocalFileSystemProject(simulatorConfiguration))
            {
                return "local://simulator/";
            }
            return simulatorConfiguration.BaseUrl;
        }

        private static string GetIndexFileName(this SimulatorConfiguration simulatorConfiguration)
        {
            // Null and empty both fall back to "index.html".
            if (string.IsNullOrEmpty(simulatorConfiguration.IndexFileName))
            {
                return "index.html";
            }

            return simulatorConfiguration.IndexFileName;
        }
    }
}
