namespace Telerik.BlackDragon.Common.Data {
    using System;
    using System.Linq;

    /// <summary>
    /// Migration data extensions.
    /// </summary>
    public static class NativeScriptMigrationDataExtensions {

        #region Methods

        /// <summary>
        /// Checks if given package is auto configured for specified migration data.
        /// </summary>
        /// <param name="migrationData">The migration data for supported, deprecated and migrated NativeScript framework versions.</param>
        /// <param name="packageName">The name of the package that is being checked if auto configured.</param>
        /// <returns><c>true</c> if auto configured, <c>false</c> otherwise.</returns>
        public static bool IsAutoConfiguredPackage(this INativeScriptVersionsMetadata migrationData, string packageName) {
            // A null or empty list means no package is auto configured.
            return 
                !migrationData.AutoConfiguredPackages.IsNullOrEmpty() && 
                migrationData.AutoConfiguredPackages.Contains(packageName);
        }

        /// <summary>
        /// Asserts that migration version is supported in given migration metadata.
        /// </summary>
        /// <param name="migrationData">The migration data for supported, deprecated and migrated NativeScript framework versions.</param>
        /// <param name="version">The migration version.</param>
        /// <exception cref="ArgumentException">Thrown when version is not supported.</exception>
        public static void AssertSupportedVersion(this INativeScriptVersionsMetadata migrationData, Version version) {
            // Throws ArgumentException naming the version parameter when the version is not in
            // SupportedVersions.
            Argument.Assert(
                migrationData.IsVersionSupported(version), 
                string.Format("Cannot migrate to NativeScript {0}. Automatic migrations to this version are not supported.", version), 
                nameof(version));
        }

        /// <summary>
        /// Checks if given migration version is supported in specified migration meetadata.
        /// </summary>
        /// <param name="migrationData">The migration data for supported, deprecated and migrated NativeScript framework versions.</param>
        /// <param name="version">The migration version.</param>
        /// <returns><c>true</c> if supported, <c>false</c> otherwise.</returns>
        public static bool IsVersionSupported(this INativeScriptVersionsMetadata migrationData, Version version) {
            // Version equality uses the operator, so 1.2 and 1.2.0 differ because an unset Build
            // component is -1 rather than 0.
            return migrationData.SupportedVersions.Any(f => f.Version == version);
        }

        /// <summary>
        /// Checks if given migration version is deprecated in specified migration meetadata.
        /// </summary>
        /// <param name="migrationData">The migration data for supported, deprecated and migrated NativeScript framework versions.</param>
        /// <param name="version">The migration version.</param>
        public static bool IsVersionDeprecated(this INativeScriptVersionsMetadata migrationData, Version version) {
            // A version may be both deprecated and supported. The two lists are checked
            // independently.
            return migrationData.DeprecatedVersions.Any(f => f.Version == version);
        }

        /// <summary>
        /// Gets the modules version from migration data.
        /// </summary>
        /// <param name="migrationData">The migration data for supported, deprecated and migrated NativeScript framework versions.</param>
        /// <param name="version">The migration version.</param>
        /// <returns>The modules version based on given framework version.</returns>
        public static Version GetVersionModulesVersion(this INativeScriptVersionsMetadata migrationData, Version version) {
            // Must run first: the assert gives a descriptive ArgumentException, where First would
            // throw InvalidOperationException for a missing version.
            migrationData.AssertSupportedVersion(version);
            var framework = migrationData
                .SupportedVersions
                .First(v => v.Version == version);

            return framework.ModulesVersion;
        }

        /// <summary>
        /// Tries to retrieve the framework version containing it's compatible versions.
        /// </summary>
        /// <param name="migrationData">The migration data for supported, deprecated and migrated NativeScript framework versions.</param>
        /// <param name="version">The migration version.</param>
        /// <param name="frameworkVersion">The concrete framework version containing compatible versions.</param>
        /// <returns><c>true</c> if metadata contains framework version, <c>false</c> otherwise.</returns>
        public static bool TryGetFrameworkVersion(this INativeScriptVersionsMetadata migrationData, Version version, out FrameworkVersion frameworkVersion) {
            // Never throws for an unknown version; the out value is null and the method returns
            // false.
            frameworkVersion = migrationData
                .SupportedVersions
                .FirstOrDefault(fv => fv.Version == version);

            return frameworkVersion != null;
        }
        #endregion
    }
}
