/*
 * Builds a mobile simulator configuration from parsed command-line arguments, copying most values
 * straight across and then choosing at most one content source. A local base path is preferred
 * when it holds the marker file; a remote base URL is considered only when that check fails, and
 * when neither check passes, neither BasePath nor BaseUrl is assigned.
 */
using System;
using System.IO;

namespace Telerik.BlackDragon.Client.Simulator
{
    public static class SimulatorConfigurationFactory
    {
        public static Telerik.BlackDragon.Client.Mobile.SimulatorConfiguration CreateConfiguration(CommandLineArguments commandLineArguments)
        {
            var configuration = new Mobile.SimulatorConfiguration()
            {
                Configuration = commandLineArguments.Configuration,
                IndexFileName = commandLineArguments.IndexFileName,
                Orientations = commandLineArguments.ParsedOrientations,
                StatusBarStyle = commandLineArguments.StatusBar,
                Framework = commandLineArguments.ActualFramework,
                FrameworkVersion = commandLineArguments.ActualFrameworkVersion,
                ApplicationIdentifier = commandLineArguments.ApplicationIdentifier,
                ApplicationVersion = commandLineArguments.ApplicationVersion,
                IsFeatureTrackingEnabled = commandLineArguments.IsFeatureTrackingEnabled,
                IsExceptionTrackingEnabled = commandLineArguments.IsExceptionTrackingEnabled,
                AnalyticsAccountCode = commandLineArguments.AnalyticsAccountCode,
                CorePluginsPath = commandLineArguments.ActualCorePluginsPath,
                Plugins = commandLineArguments.ParsedPlugins,
                SupportedPlatforms = commandLineArguments.ParsedSupportedPlatforms,  
            };

            // The local path is checked first, so when both a usable BasePath and a valid BaseUrl
            // are given, the URL is ignored.
            if (IsValidLocalFilePath(commandLineArguments))
            {
                configuration.BasePath = commandLineArguments.BasePath;
            }
            else if (IsValidRemoteFileUrl(commandLineArguments))
            {
                configuration.BaseUrl = commandLineArguments.BaseUrl;
            }

            return configuration;
        }

        private static bool IsValidLocalFilePath(CommandLineArguments commandLineArguments)
        {
            // A null or empty path fails here, so Path.Combine never receives a null segment.
            if (string.IsNullOrEmpty(commandLineArguments.BasePath))
            {
                return false;
            }

            // Validity means the marker file ".abproject" exists directly under BasePath; for
            // example, BasePath C:\app checks C:\app\.abproject, and a missing or unreadable file
            // yields false rather than an exception.
            var indexFilePath = Path.Combine(commandLineArguments.BasePath, ".abproject");
            return File.Exists(indexFilePath);
        }

        private static bool IsValidRemoteFileUrl(CommandLineArguments commandLineArguments)
        {
            return Uri.IsWellFormedUriString(commandLineArguments.BaseUrl, UriKind.Absolute) &&
                   Uri.IsWellFormedUriString(commandLineArguments.IndexFileName, UriKind.Relative);
        }
    }
}
