/*
 * Provides the NativeScript flavour of the project node: framework migration, version and platform
 * queries, and schema file handling. MigrateFrameworkCore validates the target version and then
 * runs four steps in order. It updates the tns-core-modules dependency in package.json, imports
 * the schemas archive cached for the target (or removes the schemas directory), moves
 * App_Resources under app when leaving a 0.x version, and finally stores the new FrameworkVersion.
 * Version and platform questions go to the metadata service and NativeScriptProperties.
 * ImportPackageAsync opens cached archives under the resources directory and is shared by
 * migration and UpdateAdditionalFiles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.VisualStudio.OLE.Interop;
using IServiceProvider = System.IServiceProvider;
using Microsoft.VisualStudioTools;
using Microsoft.VisualStudioTools.Project;
using SharpCompress.Archives;
using Telerik.BlackDragon.Client.Modules.NativeScript;
using Telerik.BlackDragon.Client.Mobile.PackageManager;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Extensions;
using Telerik.BlackDragon.Common.Helpers;
using FrameworkVersion = Telerik.BlackDragon.Common.Data.FrameworkVersion;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common.NativeScript;
using Telerik.BlackDragon.Client.Mobile.ProjectProperties;
using Telerik.SelnoRex.Mobile.ProjectProperties;


namespace Telerik.BlackDragon.Client.WelmelinProject
{
    public class NativeScriptProjectNode : WelmelinProjectNode
    {
        /// <summary>
        /// Supplies supported, minimum and warned-about framework versions and the
        /// version-to-modules mapping used during migration.
        /// </summary>
        private readonly INativeScriptMetadataService frameworkMetadataService;
        /// <summary>
        /// Imports the contents of an opened archive into this project.
        /// </summary>
        private readonly IPackagesService packagesService;
        private readonly IFileSystemHelper fileSystemHelper;
        /// <summary>
        /// Loads and saves the project's package.json model.
        /// </summary>
        private readonly IPackageJsonService packageJsonService;

        protected override WelmelinImageName ProjectIcon
        {
            get
            {
                return WelmelinImageName.NativeScriptProjectNode;
            }
        }

        /// <summary>
        /// Each service is resolved once from the provider and kept in readonly fields for the
        /// node's lifetime.
        /// </summary>
        public NativeScriptProjectNode(SelnoRex package, IServiceProvider serviceProvider)
            : base(package, serviceProvider)
        {
            this.frameworkMetadataService = serviceProvider.GetService<INativeScriptMetadataService>();
            this.packagesService = serviceProvider.GetService<IPackagesService>();
            this.fileSystemHelper = serviceProvider.GetService<IFileSystemHelper>();
            this.packageJsonService = serviceProvider.GetService<IPackageJsonService>();
        }

        protected override async Task<MigrationResult> MigrateFrameworkCore(Version targetVersion)
        {
            var supportedVersionMetadata = this.frameworkMetadataService.GetFrameworkMetadata();
            // Checks the target against the supported versions before any step changes the
            // project.
            supportedVersionMetadata.AssertSupportedVersion(targetVersion);

            MigrationResult migrationResult = new MigrationResult();

            // MigrateAppResources reads the project's current version, so it must run before
            // MigrateFrameworkVersion overwrites it; otherwise the 0.x check would see the target
            // version and never move the folder.
            await this.MigrateTnsModulesAsync(targetVersion);
            await this.MigrateTnsSchemasAsync(targetVersion);
            this.MigrateAppResources(targetVersion, migrationResult);
            this.MigrateFrameworkVersion(targetVersion, migrationResult);

            return migrationResult;
        }

        private async Task MigrateTnsModulesAsync(Version targetVersion)
        {
            var supportedVersionMetadata = this.frameworkMetadataService.GetFrameworkMetadata();
            // Looks up the tns-core-modules version paired with the target framework version,
            // which is what package.json records instead of the framework version itself.
            var modulesVersion = supportedVersionMetadata.GetVersionModulesVersion(targetVersion);

            await this.MigratePackageJsonAsync(modulesVersion);
        }

        private async Task MigrateTnsSchemasAsync(Version targetVersion)
        {
            var isSchemasMigrated = await this.ImportPackageAsync(
                NativeScriptConfigurationHelper.GetTnsSchemasCachePath(targetVersion),
                NativeScriptConfigurationHelper.TnsCoreModulesSchemasPathInProject);

            // With no cached archive for the target version, the schemas folder is removed so
            // schemas for the previous version do not stay in the project.
            if (!isSchemasMigrated)
            {
                this.RemoveDirectoryFromProject(NativeScriptConfigurationHelper.TnsCoreModulesSchemasPathInProject);
            }
        }

        private void MigrateAppResources(Version targetVersion, MigrationResult migrationResult)
        {
            var currentFrameworkVersion = this.Metadata.GetFrameworkVersion();
            // Only runs when crossing from major 0 to a later major. For example, 0.9 to 1.0 moves
            // the folder, but 1.0 to 2.0 does not.
            if (currentFrameworkVersion.Major == 0 && targetVersion.Major > 0)
            {
                var appSourcesFolderRootPath = CommonUtils.GetAbsoluteDirectoryPath(this.ProjectFolder, "app");
                var appResourcesFolderRootPath = CommonUtils.GetAbsoluteDirectoryPath(this.ProjectFolder, "App_Resources");
                var appResourcesInSourcesFolderRootPath = CommonUtils.GetAbsoluteDirectoryPath(
                    appSourcesFolderRootPath, "App_Resources");

                var apppSourcesFolderNode = this.FindPhysicalNodeByFullPath(appSourcesFolderRootPath);
                var appResourcesFolderNode = this.FindPhysicalNodeByFullPath(appResourcesFolderRootPath);
                var appResourcesInSourcesFolderNode = this.FindPhysicalNodeByFullPath(appResourcesInSourcesFolderRootPath);
                // The move needs app and a root App_Resources to exist, and no app/App_Resources
                // yet, so an existing nested folder is never overwritten.
                if (apppSourcesFolderNode != null && appResourcesFolderNode != null && appResourcesInSourcesFolderNode == null)
                {
                    // Packages the folder node as a selection and feeds it through the hierarchy's
                    // drop handling as a Move onto app, so project items and files follow the
                    // folder.
                    var dataObject = this.PackageSelectionDataObject(new[] { appResourcesFolderNode }, true);
                    this.ProcessSelectionDataObject(dataObject, apppSourcesFolderNode, true, HierarchyNode.DropEffect.Move);

                    // The old root path is recorded as a directory entry and the new nested path
                    // as the moved node.
                    migrationResult.AddMigratedFileEntry(MigrationType.Directory, appResourcesFolderRootPath);
                    migrationResult.AddMigratedFileEntry(MigrationType.MovedFormNode, appResourcesInSourcesFolderRootPath);
                }
            }
        }

        private void MigrateFrameworkVersion(Version targetVersion, MigrationResult migrationResult)
        {
            // Writes the version as text, such as "1.0.0", into the project metadata under the key
            // that GetFrameworkVersion reads back.
            this.Metadata.SetProperty("FrameworkVersion", targetVersion.ToString(), null);

            // Records the property change so the caller sees it among the migration results.
            this.AddMigrationPropertyUpdate(migrationResult, "FrameworkVersion");
        }

        private async Task MigratePackageJsonAsync(Version modulesVersion)
        {
            var packageJson = await this.packageJsonService.GetPackageJsonModelAsync(this);
            // AddDependency returns the model, so the tns-core-modules entry is set to the modules
            // version string and saved in one chain.
            await packageJson.AddDependency("tns-core-modules", modulesVersion.ToString())
                   .SaveAsync();
        }

        private void RemoveFileFromProject(string filePathInProject)
        {
            var workingDirectory = this.GetWorkingDirectory();
            var fullFilePath = Path.Combine(workingDirectory, filePathInProject);
            this.RemoveItem(fullFilePath);

            var directoryPath = Path.GetDirectoryName(fullFilePath);
            if (this.fileSystemHelper.DirectoryExists(directoryPath) && this.fileSystemHelper.IsDirectoryEmpty(directoryPath))
            {
                this.RemoveItem(directoryPath);
            }
        }

        private void RemoveDirectoryFromProject(string directoryPathInProject)
        {
            var workingDirectory = this.GetWorkingDirectory();
            // The path is relative to the working directory, the same root that
            // RemoveFileFromProject uses.
            var directoryForRemove = Path.Combine(workingDirectory, directoryPathInProject);

            this.RemoveItem(directoryForRemove);
        }
        
        public override void UpdateAdditionalFiles()
        {
            base.UpdateAdditionalFiles();
            // Imports the schemas archive cached for the project's current framework version. If
            // no archive exists for that version, nothing changes.
            this.IncludeTnsSchemasAsync();
        }

        public override Version GetMinimumSupportedVersion()
        {
            return this.frameworkMetadataService.GetMinimumSupportedVersion();
        }

        public override IEnumerable<FrameworkVersion> GetSupportedVersions()
        {
            var version = this.Metadata.GetFrameworkVersion();
            // The version list is computed relative to the project's current framework version.
            return this.frameworkMetadataService.GetSupportedVersions(version);
        }

        public override IEnumerable<SdkVersion> GetPlatformSdkVersions(DevicePlatform targetPlatform)
        {
            //Sdk version is Platform Target for NativeScript
            return Enumerable.Empty<SdkVersion>();
        }

        public override IEnumerable<DevicePlatform> GetSupportedPlatforms(Version targetVersion)
        {
           return NativeScriptProperties.GetSupportedPlatforms(targetVersion);
        }

        public override IEnumerable<DevicePlatform> GetActivatedPlatforms()
        {
           var version = this.Metadata.GetFrameworkVersion();
            // Every platform supported by the current framework version counts as activated. No
            // per-project activation state is read.
            return NativeScriptProperties.GetSupportedPlatforms(version);
        }

        public override Type GetProjectFactoryType()
        {
            return typeof(NativeScriptProjectFactory);
        }

        /// <summary>
        /// Treats app/App_Resources as the resources folder for NativeScript, and also keeps
        /// whatever the base node already treats as one.
        /// </summary>
        protected override bool IsAppResourcesElement(ProjectElement projectElement)
        {
            var fullPathForElement = projectElement.GetFullPathForElement();
            var appSourcesFolderRootPath = CommonUtils.GetAbsoluteDirectoryPath(this.ProjectFolder, "app");
            var appResourcesFolderPath = CommonUtils.GetAbsoluteDirectoryPath(appSourcesFolderRootPath, "App_Resources");

            return CommonUtils.IsSameDirectory(fullPathForElement, appResourcesFolderPath)
                   || base.IsAppResourcesElement(projectElement);
        }

        protected override IEnumerable<string> GetWarningsForCurrentVersion(Version currentVersion)
        {
            return this.frameworkMetadataService.GetWarningsForCurrentVersion(currentVersion);
        }

        protected override MigrationResult ActivatePlatformCore(DevicePlatform devicePlatform)
        {
            // NativeScript needs no project changes to activate a platform, so an empty result is
            // returned.
            var result = new MigrationResult();
            return result;
        }

        protected override IEnumerable<Type> GetPropertyPagesTypesOverride()
        {
            // Property page types are produced lazily, in this order.
            yield return typeof(GeneralPropertyPage);
            yield return typeof(iOSPropertyPage);
            yield return typeof(AndroidPropertyPage);
            yield return typeof(AssetsPropertyPage);
            yield return typeof(DependenciesPropertyPage);
        }
        
        private async Task<bool> ImportPackageAsync(string resourcePath, string destinationPathInProject)
        {
            var resourcesDirectoryPath = this.GetResourcesDirectory();
            // Cached archives live under a NativeScript subfolder of the resources directory. The
            // resourcePath is joined beneath it.
            string tnsSchemasPath = Path.Combine(resourcesDirectoryPath, "NativeScript", resourcePath);

            // Returns false without touching the project when the archive file is absent, and true
            // only after an import has completed.
            if (this.fileSystemHelper.FileExists(tnsSchemasPath))
            {
                // The archive stays open until the asynchronous import finishes and is disposed
                // afterwards, even if the import throws.
                using (IArchive archive = ArchiveFactory.Open(tnsSchemasPath))
                {
                    await this.packagesService.ImportPackageAsync(this, archive, destinationPathInProject);
                }
                return true;
            }
            return false;
        }

        private async Task IncludeTnsSchemasAsync()
        {
            var frameworkVersion = this.Metadata.GetFrameworkVersion();
            await this.ImportPackageAsync(
                NativeScriptConfigurationHelper.GetTnsSchemasCachePath(frameworkVersion),
                NativeScriptConfigurationHelper.TnsCoreModulesSchemasPathInProject);
        }
    }
}
