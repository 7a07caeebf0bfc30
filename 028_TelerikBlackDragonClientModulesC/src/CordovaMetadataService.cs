/*
 * Supplies the Cordova-specific parts of the shared framework metadata service. The configuration
 * comes from the import named "CordovaFrameworkConfiguration" and reaches the base class through
 * the overridden property. Raw metadata text is parsed as JSON into versions metadata. Moving a
 * project to another framework version is checked platform by platform against each target SDK's
 * minimum framework version.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.CordovaPlugins;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Modules.Cordova
{
    /// <summary>
    /// Exported under three contracts, so consumers asking for the Cordova service, the non-generic
    /// framework service or the generic one all resolve to this type.
    /// </summary>
    [TargetFramework(ProjectFramework.Cordova)]
    [Export(typeof(ICordovaMetadataService))]
    [Export(typeof(IFrameworkMetadataService))]
    [Export(typeof(IFrameworkMetadataService<ICordovaVersionsMetadata>))]
    public class CordovaMetadataService : FrameworkMetadataServiceBase<ICordovaVersionsMetadata>, ICordovaMetadataService
    {
        [Import("CordovaFrameworkConfiguration")]
        public IFrameworkConfiguration FrameworkConfigurationComposition { get; set; }

        protected override IFrameworkConfiguration FrameworkConfiguration
        {
            get
            {
                return this.FrameworkConfigurationComposition;
            }
        }

        /// <summary>
        /// The base class passes the raw metadata text here, and the text is parsed as JSON into
        /// the typed versions metadata.
        /// </summary>
        protected override ICordovaVersionsMetadata Create(string frameworkMetadata)
        {
            return CordovaVersionsMetadata.FromJson(frameworkMetadata);
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task, either a single warning or
        /// success.
        /// </summary>
        public override Task<ValidationResultInfo> ValidateFrameworkMigrationAsync(IProjectContext projectContext, Version frameworkVersion)
        {
            var values = EnumHelper.GetValues<DevicePlatform>();
            foreach (var platform in values)
            {
                Version currentPlatformTargetSdkVErsion;
                // Platforms with no target SDK version set in the project are skipped and cannot
                // cause a warning.
                if (projectContext.TryGetTargetSdkVersion(platform, out currentPlatformTargetSdkVErsion))
                {
                    var sdkVersion = projectContext.Project.GetPlatformSdkVersion(platform, currentPlatformTargetSdkVErsion);
                    // For example, if a platform's SDK needs framework 3.5 and the target is 3.2,
                    // migration is flagged; equal versions pass.
                    if (sdkVersion.RequiredFrameworkVersion > frameworkVersion)
                    {
                        var projectFramework = projectContext.Project.Metadata.GetFramework();
                        // The message names the platform's SDK version that does support the
                        // target framework, so the user knows what to switch to.
                        var requiredTargetSdkVersion = projectContext.Project.GetSupportedSdkVersion(platform, frameworkVersion);
                        var warning = string.Format(WarningMessages.SdkVersion, platform, currentPlatformTargetSdkVErsion, projectFramework, frameworkVersion, requiredTargetSdkVersion);

                        var result = ValidationResultInfo.CreateWarning(warning);
                        // Returns at the first platform that fails, so the warning describes only
                        // that platform and later platforms are not checked.
                        return Task.FromResult(result);
                    }
                }
            }

            return Task.FromResult(ValidationResultInfo.Success);
        }
    }
}
