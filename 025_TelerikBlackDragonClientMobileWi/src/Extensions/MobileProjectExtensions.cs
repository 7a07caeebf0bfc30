/*
 * Extension methods that store Windows Phone 8 project settings as string properties on
 * IProjectMetadata and read them back as typed values. Multi-valued settings (capabilities,
 * requirements, supported resolutions) are saved as their enum short display names joined by
 * semicolons. GetValues splits that text and maps each recognized name back to an enum value
 * through dictionaries built once per type from EnumDataSource. Single-valued settings are saved
 * directly, most setters turn null into an empty string, and some getters supply a default when
 * nothing usable is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.CordovaPlugins;
using Telerik.Windows.Data;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Extensions
{
    public static class MobileProjectExtensions
    {
        /// <summary>
        /// Used both to join names when writing and, as a char array, to split them when reading,
        /// so changing it changes the stored format in both directions.
        /// </summary>
        private const string Seperator = ";";
        private const string TileTitleProperyName = "WP8TileTitle";
        private const string WP8CapabilitiesProperyName = "WP8Capabilities";
        private const string WP8RequirementsProperyName = "WP8Requirements";
        private const string PublisherIDPropertyName = "WP8PublisherID";
        private const string PublisherPropertyName = "WP8Publisher";
        private const string SdkVersionPropertyName = "WPSdk";
        private const string WP8PackageIdentityNamePropertyName = "WP8PackageIdentityName";
        private const string WP8WindowsPublisherNamePropertyName = "WP8WindowsPublisherName";

        /// <summary>
        /// Keyed by DisplayShortName, the text actually written to metadata; ToDictionary throws
        /// during static initialization if two enum members share a short name.
        /// </summary>
        private static readonly IDictionary<string, WP8Capability> capabilitiesMap = EnumDataSource.FromType<WP8Capability>().ToDictionary(per => per.DisplayShortName, per => (WP8Capability)per.Value);
        private static readonly IDictionary<string , WP8Requirement> requirementsMap = EnumDataSource.FromType<WP8Requirement>().ToDictionary(per => per.DisplayShortName, per => (WP8Requirement)per.Value);
        private static readonly IDictionary<string, WP8SupportedResolution> supportedResolutionsMap = EnumDataSource.FromType<WP8SupportedResolution>().ToDictionary(per => per.DisplayShortName, per => (WP8SupportedResolution)per.Value);

        public static IEnumerable<WP8Capability> GetWP8Capabilities(this IProjectMetadata projectMetadata)
        {
            return projectMetadata.GetValues(WP8CapabilitiesProperyName, capabilitiesMap);
        }

        public static void SetWP8Capabilities(this IProjectMetadata projectMetadata, IEnumerable<WP8Capability> capabilities)
        {
            // Walks the map rather than the input, so output follows map order and a value
            // repeated in the input is written once; for example {X, X} yields just X's short
            // name. The input is enumerated again for each map entry.
            var enabledCapabilities = (from pair in capabilitiesMap
                                       where capabilities.Contains(pair.Value)
                                       select pair.Key);

            // An empty input joins to an empty string, which stores the same thing
            // ClearWP8Capabilities does.
            projectMetadata.SetProperty(WP8CapabilitiesProperyName, string.Join(Seperator, enabledCapabilities));
        }

        public static void ClearWP8Capabilities(this IProjectMetadata projectMetadata)
        {
            projectMetadata.SetProperty(WP8CapabilitiesProperyName, string.Empty);
        }

        public static IEnumerable<WP8Requirement> GetWP8Requirements(this IProjectMetadata projectMetadata)
        {
            return projectMetadata.GetValues(WP8RequirementsProperyName, requirementsMap);
        }

        public static IEnumerable<WP8SupportedResolution> GetWP8SupportedResolutions(this IProjectMetadata projectMetadata)
        {
            // Uses a string literal instead of a constant; SetWP8SupportedResolutions must use the
            // same key for a round trip to work.
            return projectMetadata.GetValues("WP8SupportedResolutions", supportedResolutionsMap);
        }

        public static void SetWP8Requirements(this IProjectMetadata projectMetadata, IEnumerable<WP8Requirement> requirements)
        {
            var enabledRequirements = (from pair in requirementsMap
                                       where requirements.Contains(pair.Value)
                                       select pair.Key);

            projectMetadata.SetProperty(WP8RequirementsProperyName, string.Join(Seperator, enabledRequirements));
        }

        public static void SetWP8SupportedResolutions(this IProjectMetadata projectMetadata, IEnumerable<WP8SupportedResolution> supportedResolutions)
        {
            var enabledSupportedResolutions = (from pair in supportedResolutionsMap
                                               where supportedResolutions.Contains(pair.Value)
                                               select pair.Key);

            projectMetadata.SetProperty("WP8SupportedResolutions", string.Join(Seperator, enabledSupportedResolutions));
        }
        public static void ClearWP8Requirements(this IProjectMetadata projectMetadata)
        {
            projectMetadata.SetProperty(WP8RequirementsProperyName, string.Empty);
        }

        public static string GetTileTitle(this IProjectMetadata projectMetadata)
        {
            // The null fallback means callers always get a string here, unlike
            // GetWP8PackageIdentityName.
            return projectMetadata.GetProperty(TileTitleProperyName) ?? string.Empty;
        }

        public static void SetTileTitle(this IProjectMetadata projectMetadata, string tileTitle)
        {
            projectMetadata.SetProperty(TileTitleProperyName, tileTitle ?? string.Empty);
        }

        public static Guid GetPublisherID(this IProjectMetadata projectMetadata)
        {
            var value = projectMetadata.GetProperty(PublisherIDPropertyName);
            Guid publiserID;

            // Accepts the brace form written by SetPublisherID, so a stored value round-trips to
            // the same Guid.
            if (Guid.TryParse(value, out publiserID))
            {
                return publiserID;
            }

            // The fresh Guid is not written back, so until SetPublisherID is called, each call
            // returns a different value.
            return Guid.NewGuid();
        }

        public static void SetPublisherID(this IProjectMetadata projectMetadata, Guid publisherID)
        {
            // The "B" format puts braces around the hyphenated Guid.
            projectMetadata.SetProperty(PublisherIDPropertyName, publisherID.ToString("B"));
        }

        public static string GetPublisher(this IProjectMetadata projectMetadata)
        {
            return projectMetadata.GetProperty(PublisherPropertyName) ?? string.Empty;
        }

        public static void SetPublisher(this IProjectMetadata projectMetadata, string value)
        {
            projectMetadata.SetProperty(PublisherPropertyName, value ?? string.Empty);
        }

        public static Version GetSdkVersion(this IProjectMetadata projectMetadata)
        {
            var value = projectMetadata.GetProperty(SdkVersionPropertyName);
            // A missing or empty value falls back to WPVersion8; a non-empty value that is not a
            // valid version string makes the Version constructor throw.
            if (!string.IsNullOrEmpty(value))
            {
                return new Version(value);
            }

            return WPConstants.WPVersion8;
        }

        public static void SetSdkVersion(this IProjectMetadata projectMetadata, Version version)
        {
            // Convert.ToString turns a null Version into an empty string, so saving null later
            // makes GetSdkVersion return WPVersion8.
            var value = Convert.ToString(version);
            projectMetadata.SetProperty(SdkVersionPropertyName, value);
        }

        public static string GetWP8PackageIdentityName(this IProjectMetadata projectMetadata)
        {
            // Returns whatever GetProperty gives, with no empty-string fallback.
            return projectMetadata.GetProperty(WP8PackageIdentityNamePropertyName);
        }

        public static void SetWP8PackageIdentityName(this IProjectMetadata projectMetadata, string value)
        {
            projectMetadata.SetProperty(WP8PackageIdentityNamePropertyName, value ?? string.Empty);
        }

        public static string GetWP8WindowsPublisherName(this IProjectMetadata projectMetadata)
        {
            return projectMetadata.GetProperty(WP8WindowsPublisherNamePropertyName);
        }

        public static void SetWP8WindowsPublisherName(this IProjectMetadata projectMetadata, string value)
        {
            projectMetadata.SetProperty(WP8WindowsPublisherNamePropertyName, value ?? string.Empty);
        }

        /// <summary>
        /// An iterator, so the property is read when the result is enumerated, not when the method
        /// is called.
        /// </summary>
        private static IEnumerable<T> GetValues<T>(this IProjectMetadata projectMetadata, string propertyName,
                                                    IDictionary<string, T> valuesMap)
        {
            var property = projectMetadata.GetProperty(propertyName);

            if (!string.IsNullOrEmpty(property))
            {
                // RemoveEmptyEntries drops the gaps in text like "a;;b;", leaving two names; names
                // are not trimmed, so " a" would not match a key.
                foreach (var value in property.Split(Seperator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries))
                {
                    T enumValue;
                    // Names with no entry in the map are skipped silently instead of raising an
                    // error.
                    if (valuesMap.TryGetValue(value, out enumValue))
                    {
                        yield return enumValue;
                    }
                }
            }
        }
    }
}
