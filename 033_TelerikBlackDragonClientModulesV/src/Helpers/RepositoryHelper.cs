/*
 * Validates and interprets repository URLs, repository names and branch names. Each Try method
 * parses the input with Uri.TryCreate, directly or through TryExtractProviderHost, and returns
 * false with a null out value when it is not an absolute URI. Otherwise the reduced host is looked
 * up in one of three case-insensitive tables: display names, where an unknown host is title-cased,
 * and normal and active icons, where an unknown host gets the generic Git image.
 * ConvertRepositoryName separately turns a sample repository name into a readable label.
 */
namespace Telerik.BlackDragon.Client.Modules.VersionControl.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text.RegularExpressions;

    public static class RepositoryHelper
    {
        /// <summary>
        /// Keys ignore case so that a host such as github finds the GitHub entry.
        /// </summary>
        private static readonly IDictionary<string, string> providerDisplayNames =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { Constants.GitHubProviderName, Constants.GitHubDisplayName },
                { Constants.BitBucketProviderName, Constants.BitBucketDisplayName },
                { Constants.CodePlexProviderName, Constants.CodePlexDisplayName },
                { Constants.GoogleCodeProviderName, Constants.GoogleCodeDisplayName }
            };

        /// <summary>
        /// Only GitHub and BitBucket have icons here; every other host, CodePlex and GoogleCode
        /// included, gets the generic Git image.
        /// </summary>
        private static readonly IDictionary<string, string> providerImageUrls =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { Constants.GitHubProviderName, Constants.GitHubImageUrl },
                { Constants.BitBucketProviderName, Constants.BitBucketImageUrl }
            };

        private static readonly IDictionary<string, string> activeImageUrls =
            new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
            {
                { Constants.GitHubProviderName, Constants.GitHubActiveImageUrl },
                { Constants.BitBucketProviderName, Constants.BitBucketActiveImageUrl }
            };

        /// <summary>
        /// Both checks must pass: the string must be a well-formed relative URI and must also
        /// satisfy the git-style rules of the pattern in Constants.
        /// </summary>
        public static bool IsValidBranchName(string branchName)
        {
            return Uri.IsWellFormedUriString(branchName, UriKind.Relative) && Regex.IsMatch(branchName, Constants.GitBranchNameRegex);
        }

        public static bool IsValidRepositoryUrl(string repositoryUrl)
        {
            Uri repositoryUri;
            return Uri.TryCreate(repositoryUrl, UriKind.Absolute, out repositoryUri) && repositoryUri.Segments.Length > 1;
        }

        public static bool IsValidRepositoryName(string repositoryName)
        {
            if (!string.IsNullOrEmpty(repositoryName))
            {
                // The name passes only if escaping leaves it unchanged, so any character that
                // needs percent-encoding rejects it; my repo fails because the space becomes %20.
                var escapedRepositoryName = Uri.EscapeDataString(repositoryName);
                return escapedRepositoryName.Equals(repositoryName);
            }

            return false;
        }

        public static bool TryExtractRepositoryName(string repositoryUrl, out string repositoryName)
        {
            Uri repositoryUri;
            if (Uri.TryCreate(repositoryUrl, UriKind.Absolute, out repositoryUri))
            {
                var uriSegments = repositoryUri.Segments;
                if (uriSegments.Length > 1)
                {
                    repositoryName = uriSegments[uriSegments.Length - 1].TrimEnd('/');

                    if (repositoryName.EndsWith(Constants.GitRepositorySuffix, StringComparison.OrdinalIgnoreCase))
                    {
                        var index = repositoryName.Length - Constants.GitRepositorySuffix.Length;
                        repositoryName = repositoryName.Remove(index);
                    }

                    return true;
                }
            }

            repositoryName = null;
            return false;
        }

        public static bool TryExtractProviderHost(string repositoryUrl, out string providerHost)
        {
            Uri repositoryUri;
            if (Uri.TryCreate(repositoryUrl, UriKind.Absolute, out repositoryUri))
            {
                providerHost = repositoryUri.Host;

                var suffixIndex = providerHost.LastIndexOf('.');
                if (suffixIndex >= 0)
                {
                    providerHost = providerHost.Remove(suffixIndex);
                }

                var prefixIndex = providerHost.IndexOf('.');
                if (prefixIndex >= 0)  
                {
                    providerHost = providerHost.Substring(prefixIndex + 1);
                }

                return true;
            }

            providerHost = null;
            return false;
        }

        public static bool TryExtractProviderName(string repositoryUrl, out string providerName)
        {
            string providerHost;
            // Any absolute URL yields a name: known hosts map to their display names and others
            // are title-cased, e.g. gitlab becomes Gitlab.
            if (TryExtractProviderHost(repositoryUrl, out providerHost))
            {
                providerName = FormatProviderName(providerHost);
                return true;
            }

            providerName = null;
            return false;
        }

        private static string FormatProviderName(string providerHost)
        {
            string providerDisplayName;
            if (providerDisplayNames.TryGetValue(providerHost, out providerDisplayName))
            {
                return providerDisplayName;
            }

            // The invariant culture keeps the result the same whatever the user's locale.
            var textInfo = CultureInfo.InvariantCulture.TextInfo;
            return textInfo.ToTitleCase(providerHost);
        }

        public static bool TryResolveProviderImageUrl(string repositoryUrl, out string imageUrl)
        {
            string providerHost;
            if (TryExtractProviderHost(repositoryUrl, out providerHost))
            {
                imageUrl = ResolveProviderImageUrl(providerHost);
                return true;
            }

            imageUrl = null;
            return false;
        }

        private static string ResolveProviderImageUrl(string providerHost)
        {
            string providerImageUrl;
            if (providerImageUrls.TryGetValue(providerHost, out providerImageUrl))
            {
                return providerImageUrl;
            }

            return Constants.GenericGitImageUrl;
        }

        public static bool TryResolveActiveImageUrl(string repositoryUrl, out string imageUrl)
        {
            string providerHost;
            if (TryExtractProviderHost(repositoryUrl, out providerHost))
            {
                imageUrl = ResolveActiveImageUrl(providerHost);
                return true;
            }

            imageUrl = null;
            return false;
        }

        private static string ResolveActiveImageUrl(string providerHost)
        {
            string activeImageUrl;
            if (activeImageUrls.TryGetValue(providerHost, out activeImageUrl))
            {
                return activeImageUrl;
            }

            return Constants.GenericGitActiveImageUrl;
        }

        /// <summary>
        /// The NativeScript flag is taken before the regex strips the prefix, since afterwards it
        /// could not be detected. Hyphens then become spaces, and all but NativeScript samples are
        /// title-cased in the given culture: sample-geo-location becomes Geo Location, while
        /// nativescript-sample-camera-roll becomes camera roll.
        /// </summary>
        public static string ConvertRepositoryName(string repositoryName, CultureInfo cultureInfo)
        {
            var isNativeScriptSample = repositoryName.StartsWith(Constants.NativeScriptSampleRepositoryPrefix, StringComparison.OrdinalIgnoreCase);

            repositoryName = Constants.SampleRepositoryPrefixRegex.Replace(repositoryName, string.Empty);

            if (repositoryName.Contains(Constants.SampleRepositoryDelimiter))
            {
                repositoryName = repositoryName.Replace(Constants.SampleRepositoryDelimiter, Constants.DefaultRepositoryDelimiter);
            }

            if (isNativeScriptSample)
            {
                return repositoryName;
            }

            return cultureInfo.TextInfo.ToTitleCase(repositoryName);
        }
    }
}
