/*
 * Project node for Cordova projects that adds framework-version migration and per-platform
 * activation to WelmelinProjectNode. Version and platform queries are answered from the framework
 * metadata of the Cordova metadata service. Migration overwrites the project's platform-specific
 * Cordova.js files with those bundled for the target version. It then rewrites the plugin lists
 * and plugin variables of the default configuration and of each configuration with its own list,
 * and finally stores the new FrameworkVersion. Activating a platform copies its Cordova.js and
 * App_Resources assets into the working directory without overwriting anything. Both paths record
 * what they changed in a MigrationResult.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.Modules.Cordova;
using Telerik.BlackDragon.Client.Modules.Cordova.Services;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.ProjectProperties;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.CordovaPlugins;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.DependencyVariables;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.Settings;
using Telerik.SelnoRex.Mobile.ProjectProperties;
using IOPath = System.IO.Path;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    public class CordovaProjectNode : WelmelinProjectNode
    {
        /// <summary>
        /// Compared with the target's major version: any major version of 4 or above turns Android
        /// hardware acceleration on during migration. For example, 4.0 sets it and 3.7 leaves it
        /// unchanged.
        /// </summary>
        private const int ForceHardwareAccelerationAfter = 4;
        private const string CordovaFolderName = "Cordova";
        private const string CordovaFileName = "Cordova.js";

        private readonly ISourceControlService sourceControlService;
        private readonly ICordovaPluginsService cordovaPluginsService;
        private readonly ICordovaDevicePlatformsHelper cordovaPlatformsHelper;
        private readonly ICordovaMetadataService cordovaMetadataService;

        protected override WelmelinImageName ProjectIcon
        {
            get
            {
                return WelmelinImageName.CordovaProjectNode;
            }
        }

        /// <summary>
        /// All four services are resolved once from the provider and kept for the node's lifetime.
        /// </summary>
        public CordovaProjectNode(SelnoRex package, IServiceProvider serviceProvider)
            : base(package, serviceProvider)
        {
            this.sourceControlService = serviceProvider.GetService<ISourceControlService>();
            this.cordovaPluginsService = serviceProvider.GetService<ICordovaPluginsService>();
            this.cordovaPlatformsHelper = serviceProvider.GetService<ICordovaDevicePlatformsHelper>();
            this.cordovaMetadataService = serviceProvider.GetService<ICordovaMetadataService>();
        }

        public override Version GetMinimumSupportedVersion()
        {
            return CordovaVersionsMetadataExtensions.MinimumSupportedVersion;
        }

        public override IEnumerable<FrameworkVersion> GetSupportedVersions()
        {
            return this.cordovaMetadataService.GetFrameworkMetadata().GetVSSupportedVersions();
        }

        public override IEnumerable<SdkVersion> GetPlatformSdkVersions(DevicePlatform targetPlatform)
        {
            return this.cordovaMetadataService.GetFrameworkMetadata().GetPlatformSdkVersions(targetPlatform);
        }

        public override IEnumerable<DevicePlatform> GetSupportedPlatforms(Version targetVersion)
        {
            return this.cordovaMetadataService.GetFrameworkMetadata().GetSupportedPlatforms(targetVersion);
        }
        
        /// <summary>
        /// Platforms count as activated according to the Cordova file names found in the project.
        /// The helper maps those names to platforms.
        /// </summary>
        public override IEnumerable<DevicePlatform> GetActivatedPlatforms()
        {
            IEnumerable<string> cordovaFileNames = this.GetCordovaFileNames();
            IEnumerable<DevicePlatform> activatedPlatforms = this.cordovaPlatformsHelper.GetActivatedPlatforms(cordovaFileNames);

            return activatedPlatforms;
        }

        /// <summary>
        /// Takes the file nodes inside each CordovaFileGroupNode found in AllChildren and returns
        /// only their file names. It is lazy, so the tree is read each time the result is
        /// enumerated.
        /// </summary>
        private IEnumerable<string> GetCordovaFileNames()
        {
            return this.AllChildren
                .OfType<CordovaFileGroupNode>()
                .SelectMany(groupNode => groupNode.AllChildren.OfType<CordovaFileNode>())
                .Select(fileNode => fileNode.FileName);
        }

        protected override IEnumerable<string> GetMigrationWarningsCore(Version targetVersion)
        {
            IEnumerable<string> baseMigrationWarnings = base.GetMigrationWarningsCore(targetVersion);
            IEnumerable<string> cordovaMigrationWarnings = this.GetCordovaMigrationWarnings(targetVersion);

            return baseMigrationWarnings.Concat(cordovaMigrationWarnings);
        }

        /// <summary>
        /// Each placeholder gets a fresh GUID in "B" format, which is braced and hyphenated. As a
        /// result, every new project receives its own values.
        /// </summary>
        protected override void InitializeJsonProjectProperties()
        {
            base.InitializeJsonProjectProperties();

            this.JsonProjectFile.SetArgument("{$guid2$}", Guid.NewGuid().ToString("B"));
            this.JsonProjectFile.SetArgument("{$guid3$}", Guid.NewGuid().ToString("B"));
        }

        /// <summary>
        /// This is an iterator, so it does nothing until enumerated. It yields at most one warning,
        /// and only when a Plugins node exists under the working directory and has at least one
        /// child.
        /// </summary>
        private IEnumerable<string> GetCordovaMigrationWarnings(Version targetVersion)
        {
            var workingDirectory = this.GetWorkingDirectory();
            var pluginsPath = IOPath.Combine(workingDirectory, "Plugins");

            var pluginsNode = this.FindPhysicalNodeByFullPath(pluginsPath);
            if (pluginsNode != null && pluginsNode.FirstChild != null)
            {
                var framework = this.Metadata.GetFramework();
                yield return string.Format(WarningMessages.PluginMigration, framework, targetVersion);
            }
        }

        /// <summary>
        /// The order matters. MigratePlugins reads the current FrameworkVersion as its source
        /// version, so it must run before MigrateVersion overwrites that property. Otherwise source
        /// and target would be equal. The work is synchronous, and the result is wrapped in a
        /// completed task.
        /// </summary>
        protected override Task<MigrationResult> MigrateFrameworkCore(Version targetVersion)
        {
            var result = new MigrationResult();

            this.MigrateCordova(targetVersion, result);
            this.MigratePlugins(targetVersion, result);
            this.MigrateVersion(targetVersion, result);

            if (targetVersion.Major >= ForceHardwareAccelerationAfter)
            {
                Metadata.SetProperty("AndroidHardwareAcceleration", "true", null);
                this.AddMigrationPropertyUpdate(result, "AndroidHardwareAcceleration");
            }

            return Task.FromResult(result);
        }

        /// <summary>
        /// Bundled files live in Resources/Cordova/&lt;target version&gt;. A platform's file is
        /// replaced only when both the bundled copy and the project copy exist. Platforms without a
        /// project copy are therefore left alone here; adding them is ActivateCordova's job.
        /// </summary>
        private void MigrateCordova(Version targetVersion, MigrationResult migrationResult)
        {
            var emptyProjectDir = this.GetWorkingDirectory();

            var resourcesDir = this.GetResourcesDirectory();

            var cordovaDir = IOPath.Combine(resourcesDir, CordovaFolderName, targetVersion.ToString());

            var fileReplacementPaths = new Dictionary<string, string>();

            foreach (var platform in EnumHelper.GetValues<DevicePlatform>())
            {
                var cordovaTargetingFileName = GetCordovaTargetingFileName(platform);

                var sourcePath = IOPath.Combine(cordovaDir, cordovaTargetingFileName);
                var destPath = IOPath.Combine(emptyProjectDir, cordovaTargetingFileName);

                if (File.Exists(sourcePath) && File.Exists(destPath))
                {
                    fileReplacementPaths.Add(sourcePath, destPath);
                }
            }

            if (fileReplacementPaths.Any())
            {
                // Files are checked out as a batch before being overwritten so source control
                // allows the copies. This step is skipped entirely when nothing is to be replaced.
                this.sourceControlService.BulkCheckoutSafe(fileReplacementPaths.Values);

                foreach (var filePairing in fileReplacementPaths)
                {
                    string sourcePath = filePairing.Key;
                    string destPath = filePairing.Value;

                    // The overwrite flag is set because the destination is known to exist.
                    File.Copy(sourcePath, destPath, true);

                    migrationResult.AddMigratedFileEntry(MigrationType.Overriden, destPath);
                }
            }            
        }

        private void MigrateVersion(Version targetVersion, MigrationResult migrationResult)
        {
            Metadata.SetProperty("FrameworkVersion", targetVersion.ToString(), null);
            this.AddMigrationPropertyUpdate(migrationResult, "FrameworkVersion");
        }

        /// <summary>
        /// Plugin sets of the named configurations are collected before any migration writes. The
        /// source version is also read once. Together, these mean every configuration is migrated
        /// from the same, still unmodified state.
        /// </summary>
        private void MigratePlugins(Version targetVersion, MigrationResult migrationResult)
        {
            var extraConfigurations = new Dictionary<string, ISet<string>>();

            foreach (string configuration in Metadata.GetConfigurations())
            {
                var configurationInstalledPlugins = Metadata.GetInstalledPlugins(configuration);
                // Configurations without their own plugin list are skipped; only the default list
                // (null configuration) is migrated for them.
                if (configurationInstalledPlugins != null)
                {
                    extraConfigurations.Add(configuration, configurationInstalledPlugins);
                }
            }

            {
                var currentVersion = this.Metadata.GetFrameworkVersion();
                var currentPlugins = this.Metadata.GetInstalledPlugins(null);
                this.MigratePluginsCore(currentVersion, targetVersion, migrationResult, currentPlugins);

                foreach (var keyValue in extraConfigurations)
                {
                    currentPlugins = keyValue.Value;
                    this.MigratePluginsCore(currentVersion, targetVersion, migrationResult, currentPlugins, keyValue.Key);
                }
            }
        }

        /// <summary>
        /// A null plugin set returns at once, with no metadata written and no property update
        /// recorded. Otherwise the plugin set is mapped from the source to the target version and
        /// saved for the given configuration, where null means the default.
        /// </summary>
        private void MigratePluginsCore(Version sourceVersion, Version targetVersion, MigrationResult migrationResult, ISet<string> currentPlugins, string buildConfiguration = null)
        {
            if (currentPlugins == null)
            {
                return;
            }

            // Migrate plugins
            var metadata = this.cordovaMetadataService.GetFrameworkMetadata();

            var sourcePlugins = this.cordovaPluginsService.GetPlugins(sourceVersion);
            var targetPlugins = this.cordovaPluginsService.GetPlugins(targetVersion);

            var projectPlugins = metadata.MigrateProjectPlugins(currentPlugins, sourceVersion, targetVersion, sourcePlugins, targetPlugins);
            this.Metadata.SetInstalledPlugins(projectPlugins, buildConfiguration);
            this.AddMigrationPropertyUpdate(migrationResult, "CorePlugins");

            // Migrate Plugin Variables
            var renamedPluginIds = metadata.GetRenamedPluginIds(sourceVersion, targetVersion);
            var pluginVariables = this.Metadata.GetPluginVariables(buildConfiguration);

            foreach(var pluginIdPair in renamedPluginIds)
            {
                pluginVariables.RenameDependency(pluginIdPair.Key, pluginIdPair.Value);
            }

            this.Metadata.SetPluginVariables(pluginVariables, buildConfiguration);
            this.AddMigrationPropertyUpdate(migrationResult, "CordovaPluginVariables");
        }

        /// <summary>
        /// Cordova.js is copied first and the App_Resources assets second. Both record their added
        /// files into the same result.
        /// </summary>
        protected override MigrationResult ActivatePlatformCore(DevicePlatform devicePlatform)
        {
            var migrationResult = new MigrationResult();

            this.ActivateCordova(devicePlatform, migrationResult);
            this.IncludeAssets(devicePlatform, migrationResult);

            return migrationResult;
        }
        
        /// <summary>
        /// Uses the project's current framework version, so the copied file matches the installed
        /// Cordova, not a migration target. An existing project file is never overwritten. A
        /// missing bundled file simply means nothing is added.
        /// </summary>
        private void ActivateCordova(DevicePlatform devicePlatform, MigrationResult migrationResult)
        {
            var targetVersion = this.Metadata.GetFrameworkVersion();

            var baseCordovaTargetingDir = IOPath.Combine(CordovaFolderName, targetVersion.ToString());
            var resourcesDir = this.GetResourcesDirectory();
            var versionedCordovaTargetingDir = IOPath.Combine(resourcesDir, baseCordovaTargetingDir);

            var cordovaTargetingFileName = GetCordovaTargetingFileName(devicePlatform);
            var sourcePath = IOPath.Combine(versionedCordovaTargetingDir, cordovaTargetingFileName);

            var projectTargetPath = this.GetWorkingDirectory();
            var destPath = IOPath.Combine(projectTargetPath, cordovaTargetingFileName);

            if (File.Exists(sourcePath) && !File.Exists(destPath))
            {
                File.Copy(sourcePath, destPath);
                // The copied file is also added as a project item, so it appears in the project
                // and not just on disk.
                this.AddItem(destPath);

                migrationResult.AddMigratedFileEntry(MigrationType.Added, destPath);
            }
        }

        /// <summary>
        /// TargetHelper builds the per-platform variant of Cordova.js, and both the migration and
        /// activation paths use it.
        /// </summary>
        private static string GetCordovaTargetingFileName(DevicePlatform devicePlatform)
        {
            var cordovaTargetingFileName = TargetHelper.AppendTarget(CordovaFileName, devicePlatform);

            return cordovaTargetingFileName;
        }

        /// <summary>
        /// Assets come from
        /// Resources/Cordova/&lt;platform&gt;/Assets/App_Resources/&lt;platform&gt; and go to
        /// &lt;working directory&gt;/App_Resources/&lt;platform&gt;. Every subdirectory is created
        /// before any file is copied, so File.Copy always has a destination folder. Files already
        /// in the project are kept, and only new copies are recorded.
        /// </summary>
        private void IncludeAssets(DevicePlatform devicePlatform, MigrationResult migrationResult)
        {
            var resourcesDirectory = this.GetResourcesDirectory();
            var devicePlatformName = devicePlatform.ToString();
            var appResourcesTargetDirectory = IOPath.Combine(resourcesDirectory,
                                                             CordovaFolderName,
                                                             devicePlatformName,
                                                             "Assets",
                                                             "App_Resources",
                                                             devicePlatformName);

            if (Directory.Exists(appResourcesTargetDirectory))
            {
                var projectFolder = this.GetWorkingDirectory();
                var outputFolder = IOPath.Combine(projectFolder, "App_Resources", devicePlatformName);
                Directory.CreateDirectory(outputFolder);

                var directories = Directory.EnumerateDirectories(appResourcesTargetDirectory, "*", SearchOption.AllDirectories);
                foreach (var directory in directories)
                {
                    // Each source path is mapped to its output path by swapping the source root
                    // prefix for the output folder.
                    var outputDirectory = directory.Replace(appResourcesTargetDirectory, outputFolder);
                    if (!Directory.Exists(outputDirectory))
                    {
                        Directory.CreateDirectory(outputDirectory);
                    }
                }

                var files = Directory.EnumerateFiles(appResourcesTargetDirectory, "*", SearchOption.AllDirectories);
                foreach (var file in files)
                {
                    var outputFile = file.Replace(appResourcesTargetDirectory, outputFolder);
                    if (!File.Exists(outputFile))
                    {
                        File.Copy(file, outputFile);
                        migrationResult.AddMigratedFileEntry(MigrationType.Added, outputFile);
                    }
                }

                // The output folder is registered with the project once all copying is done. This
                // also happens when no file was new.
                this.AddDirectory(outputFolder);
            }
        }

        public override Type GetProjectFactoryType()
        {
            return typeof(CordovaProjectFactory);
        }

        /// <summary>
        /// These are the property pages the Cordova project exposes, returned lazily in this order.
        /// </summary>
        protected override IEnumerable<Type> GetPropertyPagesTypesOverride()
        {
            yield return typeof(GeneralPropertyPage);
            yield return typeof(iOSPropertyPage);
            yield return typeof(AndroidPropertyPage);
            yield return typeof(WP8PropertyPage);
            yield return typeof(AssetsPropertyPage);
            yield return typeof(PluginsPropertyPage);
        }

        protected override void ProcessSpecialItemNodes()
        {
            base.ProcessSpecialItemNodes();

            // The Plugins folder is checked only after the base processing, and creation is turned
            // off. A Plugins folder missing on disk is not created here.
            this.EnsurePluginsNodeExist();
        }

        private void EnsurePluginsNodeExist()
        {
            this.VerifySubFolderExists("Plugins", this /* parentNode */, false /*createIfMissing*/);
        }
    }
}
