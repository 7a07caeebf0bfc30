/*
 * Builds and takes apart the URLs that launch live sync on a device. A fixed table maps each
 * supported platform and framework pair to a URL format. GetLiveSyncUrl escapes its inputs and
 * fills the matching format. GetServiceUrl and GetQueryParameters parse such a URL back into its
 * service address and its query values.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Telerik.BlackDragon.Client.Project;
    using Telerik.BlackDragon.Common.Data.MobileService;

    public static class LiveSyncHelper
    {
        private class LiveSyncInfo
        {
            public DevicePlatform TargetPlatform { get; set; }

            public ProjectFramework TargetFramework { get; set; }

            public string LiveSyncUrlFormat { get; set; }

            public bool IsCustomUrlScheme { get; set; }
        }

        /// <summary>
        /// Five entries; a pair not listed, such as WP8 with NativeScript, yields no URL. Android
        /// formats name the token parameter LiveSyncToken while iOS ones name it token, so the
        /// query key differs by platform.
        /// </summary>
        private static readonly IEnumerable<LiveSyncInfo> liveSyncInfos = new[]
        {
                new LiveSyncInfo
                {
                    TargetPlatform = DevicePlatform.iOS,
                    TargetFramework = ProjectFramework.Cordova,
                    LiveSyncUrlFormat = "welmelin://{0}?token={1}&appId={2}&configuration={3}",
                    IsCustomUrlScheme = true
                },
                new LiveSyncInfo
                {
                    TargetPlatform = DevicePlatform.iOS,
                    TargetFramework = ProjectFramework.NativeScript,
                    LiveSyncUrlFormat = "nativescript://{0}?token={1}&appId={2}&configuration={3}",
                    IsCustomUrlScheme = true
                },
                new LiveSyncInfo
                {
                    TargetPlatform = DevicePlatform.Android,
                    TargetFramework = ProjectFramework.Cordova,
                    LiveSyncUrlFormat = "welmelin://{0}?LiveSyncToken={1}&appId={2}&configuration={3}",
                    IsCustomUrlScheme = true
                },
                new LiveSyncInfo
                {
                    TargetPlatform = DevicePlatform.Android,
                    TargetFramework = ProjectFramework.NativeScript,
                    LiveSyncUrlFormat = "nativescript://{0}?LiveSyncToken={1}&appId={2}&configuration={3}",
                    IsCustomUrlScheme = true
                },
                new LiveSyncInfo
                {
                    TargetPlatform = DevicePlatform.WP8,
                    TargetFramework = ProjectFramework.Cordova,
                    LiveSyncUrlFormat = "{0}/Mist/MobilePackage/redirect?token={1}&appId={2}&configuration={3}",
                    IsCustomUrlScheme = false
                }
        };

        /// <summary>
        /// Returns null when the platform and framework pair has no table entry.
        /// </summary>
        public static string GetLiveSyncUrl(DevicePlatform targetPlatform, ProjectFramework targetFramework, string serviceUrl, string liveSyncToken, string appId, string configuration)
        {
            LiveSyncInfo liveSyncInfo;
            if (TryGetLiveSyncInfo(targetPlatform, targetFramework, out liveSyncInfo))
            {
                // In a custom scheme the service URL sits where the host would, so it is escaped
                // whole; in the WP8 format it stays raw as the URL's real base.
                if (liveSyncInfo.IsCustomUrlScheme)
                {
                    serviceUrl = Uri.EscapeDataString(serviceUrl);
                }

                // These three are escaped for every format and must not be null, since
                // Uri.EscapeDataString throws on null.
                liveSyncToken = Uri.EscapeDataString(liveSyncToken);
                appId = Uri.EscapeDataString(appId);
                configuration = Uri.EscapeDataString(configuration);
                
                var result = string.Format(liveSyncInfo.LiveSyncUrlFormat, serviceUrl, liveSyncToken, appId, configuration);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Null or empty input is returned unchanged.
        /// </summary>
        public static string GetServiceUrl(string liveSyncUrl)
        {
            var result = liveSyncUrl;

            if (!string.IsNullOrEmpty(result))
            {
                var liveSyncParamsIndex = result.IndexOf('?');
                if (liveSyncParamsIndex >= 0)
                {
                    result = result.Remove(liveSyncParamsIndex);
                }

                // WP8-style URLs carry the real service URL before this path, so that part is
                // returned as is, without unescaping.
                const string redirectPath = "/Mist/MobilePackage/redirect";
                if (result.EndsWith(redirectPath, StringComparison.Ordinal))
                {
                    return result.Remove(result.Length - redirectPath.Length);
                }

                var serviceUrlStartIndex = result.IndexOf("//");

                if (serviceUrlStartIndex >= 0)
                {
                    result = result.Substring(serviceUrlStartIndex);
                    result = result.TrimStart('/');
                }
                
                result = Uri.UnescapeDataString(result);
            }

            return result;
        }

        /// <summary>
        /// Returns an empty dictionary for null or empty input or when the URL has no '?'.
        /// </summary>
        public static IDictionary<string, string> GetQueryParameters(string liveSyncUrl)
        {
            var result = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(liveSyncUrl))
            { 
                var queryIndex = liveSyncUrl.IndexOf('?');

                if (queryIndex >= 0)
                {
                    var query = liveSyncUrl.Substring(queryIndex + 1);
                    var paramNameVaues = query.Split('&');

                    foreach (var paramNameVaue in paramNameVaues)
                    {
                        var nameValueParts = paramNameVaue.Split('=');
                        // A part without exactly one '=' is skipped; GetLiveSyncUrl escapes
                        // values, so an '=' inside a value does not split it.
                        if (nameValueParts.Length == 2)
                        {
                            var name = nameValueParts.First();
                            var value = nameValueParts.Last();
                            var parsedValue = Uri.UnescapeDataString(value);
                            // Names are kept raw; a repeated name makes Dictionary.Add throw
                            // ArgumentException.
                            result.Add(name, parsedValue);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Takes the first entry matching both platform and framework.
        /// </summary>
        private static bool TryGetLiveSyncInfo(DevicePlatform targetPlatform, ProjectFramework targetFramework, out LiveSyncInfo liveSyncInfo)
        {
            liveSyncInfo = liveSyncInfos.FirstOrDefault(item => item.TargetPlatform == targetPlatform && item.TargetFramework == targetFramework);
            var result = liveSyncInfo != null;
            return result;
        }
    }
}
