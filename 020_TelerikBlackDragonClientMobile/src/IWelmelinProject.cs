/*
 * Project contract that combines metadata, a file container, a file system object and a string
 * identity with framework and platform queries. It reports the minimum and supported framework
 * versions, warnings for a target version, platforms supported at a version, SDK versions per
 * platform, and platforms already activated. It migrates the framework and activates platforms
 * asynchronously, with events for migration starting, succeeding with a result, and failing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Mobile
{
    public interface IWelmelinProject : IMetadataObject, IProjectFilesContainer, IFileSystemObject, IIdentityProvider<string>
    {
        event EventHandler Migrating;

        event EventHandler<EventArgs<MigrationResult>> Migrated;

        event EventHandler MigrationFailed;

        FileSystemReference GetAppResourcesFolder();

        Version GetMinimumSupportedVersion();

        IEnumerable<FrameworkVersion> GetSupportedVersions();

        IEnumerable<SdkVersion> GetPlatformSdkVersions(DevicePlatform targetPlatform);

        IEnumerable<DevicePlatform> GetSupportedPlatforms(Version targetVersion);

        IEnumerable<DevicePlatform> GetActivatedPlatforms();

        IEnumerable<string> GetWarnings(Version targetVersion);

        Task MigrateFrameworkAsync(Version targetVersion);

        Task ActivatePlatformAsync(DevicePlatform devicePlatform);
    }
}
