/*
 * Reads and writes device-project settings kept in IProjectMetadata properties: application
 * identifier, Windows Phone product ID, bundle version, display name, author and description.
 * Getters fill gaps with fallbacks: the product ID falls back to the project GUID, the bundle
 * version to "1.0", the author to an empty string and the description to the ProjectName property.
 * For WP8 the application identifier is the product ID as a braced GUID rather than the
 * AppIdentifier property. GetDisplayName also moves a value out of the legacy iOSDisplayName
 * property when it first finds one, so reading can write metadata.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Client.Project;
    using Common.Data.MobileService;

    /// <summary>
    /// Provides access to the project properties specific to device projects.
    /// </summary>
    public static class MobileProjectMetadataExtensions
    {
        public const string ProjectGuidPropertyName = "ProjectGuid";
        public const string ApplicationIdentifierPropertyName = "AppIdentifier";
        public const string BundleVersionPropertyName = "BundleVersion";
        public const string DisplayNamePropertyName = "DisplayName";
        public const string LegacyDisplayNamePropertyName = "iOSDisplayName";
        public const string AuthorPropertyName = "Author";
        public const string DescriptionPropertyName = "Description";
        public const string WP8ProductID = "WP8ProductID";

        /// <summary>
        /// Returned by GetBundleVersion when the stored value is null or empty; it is never written
        /// back to metadata.
        /// </summary>
        private const string DefaultBundleVersion = "1.0";

        /// <summary>
        /// Gets the application identifier.
        /// </summary>
        /// <returns>
        /// The application identifier.
        /// </returns>
        public static string GetApplicationIdentifier(this IProjectMetadata metadata, string configuration = null)
        {
            return metadata.GetProperty(ApplicationIdentifierPropertyName, configuration);
        }

        /// <summary>
        /// Gets the application identifier.
        /// </summary>
        /// <returns>The application identifier.</returns>
        public static string GetApplicationIdentifier(this IProjectMetadata metadata, DevicePlatform platform, string configuration = null)
        {
            // For WP8 the configuration argument is ignored and the identifier is the product GUID
            // in "B" format, wrapped in braces as {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.
            if (platform == DevicePlatform.WP8)
            {
                return metadata.GetProductID().ToString("B");
            }

            return metadata.GetApplicationIdentifier(configuration);
        }

        public static IEnumerable<string> GetApplicationIdentifiers(this IProjectMetadata metadata, DevicePlatform platform)
        {
            var identifiers = new List<string>();
            // With custom configurations one identifier is computed per configuration; otherwise
            // only the default (null) configuration is read.
            if (metadata.HasCustomConfigurations())
            {
                identifiers.AddRange(metadata.Configurations.Select(configuration => metadata.GetApplicationIdentifier(platform, configuration)));
            }
            else
            {
                identifiers.Add(metadata.GetApplicationIdentifier(platform));
            }

            // Duplicates are dropped, so two configurations sharing one identifier, or any WP8
            // project, yield a single entry.
            return identifiers.Distinct();
        }

        /// <summary>
        /// Sets the application identifier.
        /// </summary>
        /// <param name="value">The application identifier.</param>
        public static void SetApplicationIdentifier(this IProjectMetadata metadata, string value, string configuration = null)
        {
            metadata.SetProperty(ApplicationIdentifierPropertyName, value, configuration);
        }

        /// <summary>
        /// Gets Windows Phone Product ID.
        /// </summary>
        public static Guid GetProductID(this IProjectMetadata metadata)
        {
            // Read with a null configuration, so the product ID is the same for every
            // configuration.
            var productId = metadata.GetProperty(WP8ProductID, null);
            Guid result;

            // A missing or malformed value fails TryParse and the project GUID is used instead.
            if (Guid.TryParse(productId, out result))
            {
                return result;
            }

            return metadata.GetProjectGuid();
        }

        public static void SetProductID(this IProjectMetadata projectMetadata, Guid productID)
        {
            // Writes the same key as the WP8ProductID constant, in the braced "B" form that
            // GetProductID parses back.
            projectMetadata.SetProperty("WP8ProductID", productID.ToString("B"), null);
        }

        /// <summary>
        /// Gets the version of the bundle.
        /// </summary>
        /// <returns>
        /// The bundle version.
        /// </returns>
        public static string GetBundleVersion(this IProjectMetadata metadata)
        {
            var value = metadata.GetProperty(BundleVersionPropertyName, null);
            // An empty string is treated the same as a missing value.
            if (string.IsNullOrEmpty(value))
            {
                return DefaultBundleVersion;
            }

            return value;
        }

        /// <summary>
        /// Sets the version of the bundle.
        /// </summary>
        /// <param name="value">The bundle version.</param>
        public static void SetBundleVersion(this IProjectMetadata metadata, string value)
        {
            metadata.SetProperty(BundleVersionPropertyName, value, null);
        }

        /// <summary>
        /// Gets the unique globally identifier of the project.
        /// </summary>
        /// <returns>The project guid.</returns>
        public static Guid GetProjectGuid(this IProjectMetadata projectMetadata)
        {
            // Guid.Parse throws when the ProjectGuid property is missing or not a valid GUID, and
            // GetProductID reaches this call whenever no valid product ID is stored.
            return Guid.Parse(projectMetadata.GetProperty(ProjectGuidPropertyName, null));
        }

        public static bool IsProjectOfType(this IProjectMetadata projectMetadata, IEnumerable<Guid> projectTypeGuids)
        {
            // True when at least one type GUID is shared; an empty list of candidates always gives
            // false.
            return projectMetadata.GetProjectTypeGuids()
                .Intersect(projectTypeGuids)
                .Any();
        }

        public static string GetDisplayName(this IProjectMetadata metadata, string configuration = null)
        {
            string displayName = metadata.GetProperty(DisplayNamePropertyName, configuration);
            // Only null triggers the legacy fallback; a stored empty string, which is what
            // SetDisplayName writes for null, is returned as is.
            if (displayName == null)
            {
                string legacyDisplayName = metadata.GetProperty(LegacyDisplayNamePropertyName, configuration);
                if (legacyDisplayName != null)
                {
                    // The legacy value is blanked and copied into DisplayName for the same
                    // configuration, so later reads find DisplayName set and skip this branch.
                    metadata.SetProperty(LegacyDisplayNamePropertyName, string.Empty, configuration);
                    metadata.SetProperty(DisplayNamePropertyName, legacyDisplayName, configuration);
                    return legacyDisplayName;
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return displayName;
            }
        }

        /// <summary>
        /// Sets the display name.
        /// </summary>
        /// <param name="value">The display name.</param>
        public static void SetDisplayName(this IProjectMetadata metadata, string value, string configuration = null)
        {
            metadata.SetProperty(DisplayNamePropertyName, value ?? string.Empty, configuration);
        }

        public static string GetAuthor(this IProjectMetadata metadata)
        {
            // A missing Author property reads as an empty string, matching what SetAuthor stores
            // for null.
            return metadata.GetProperty(AuthorPropertyName, null) ?? string.Empty;
        }

        public static void SetAuthor(this IProjectMetadata metadata, string value)
        {
            metadata.SetProperty(AuthorPropertyName, value ?? string.Empty, null);
        }

        public static string GetDescription(this IProjectMetadata metadata)
        {
	        // Falls back to the ProjectName property only when Description is null; since
	        // SetDescription stores an empty string for null, after such a call this returns ""
	        // rather than the project name, and it returns null when both properties are missing.
	        return metadata.GetProperty(DescriptionPropertyName, null) ?? metadata.GetProperty("ProjectName", null);
        }

        public static void SetDescription(this IProjectMetadata metadata, string value)
        {
            metadata.SetProperty(DescriptionPropertyName, value ?? string.Empty, null);
        }
    }
}
