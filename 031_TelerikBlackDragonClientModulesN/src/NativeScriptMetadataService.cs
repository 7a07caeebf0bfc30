/*
 * Exposes NativeScript framework metadata through MEF under three contracts. It gives the base
 * class the configuration imported by name and parses metadata JSON into an
 * INativeScriptVersionsMetadata. Before a framework migration it checks the project's
 * package.json. A missing file is created by saving the model and counts as success. Otherwise the
 * model's IsValid decides whether the migration result is an error.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Modules.NativeScript.Properties;
using Telerik.BlackDragon.Client.Modules.PackageManagement.Services;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Client.IO;

namespace Telerik.BlackDragon.Client.Modules.NativeScript
{
    [TargetFrameworkAttribute(ProjectFramework.NativeScript)]
    [Export(typeof(IFrameworkMetadataService<INativeScriptVersionsMetadata>))]
    [Export(typeof(INativeScriptMetadataService))]
    [Export(typeof(IFrameworkMetadataService))]
    public class NativeScriptMetadataService : FrameworkMetadataServiceBase<INativeScriptVersionsMetadata>, INativeScriptMetadataService
    {
        [Import("NativeScriptFrameworkConfiguration")]
        public IFrameworkConfiguration FrameworkConfigurationImport { get; set; }

        [Import]
        public IPackageJsonService PackageJsonService { get; set; }

        [Import]
        public ILocalStorage LocalStorage { get; set; }

        /// <summary>
        /// Supplies the base class with the configuration imported under the name
        /// NativeScriptFrameworkConfiguration; the value is null until composition sets the import.
        /// </summary>
        protected override IFrameworkConfiguration FrameworkConfiguration
        {
            get { return this.FrameworkConfigurationImport; }
        }

        public async override Task<ValidationResultInfo> ValidateFrameworkMigrationAsync(IProjectContext projectContext, Version frameworkVersion)
        {
            var packageJsonChanged = await this.ValidatePackageJsonAsync(projectContext.Project);
            // False here only happens when package.json already existed and its reloaded model is
            // not valid; a newly written file always passes.
            if (!packageJsonChanged)
            {
                return ValidationResultInfo.CreateError(Resources.TnsModulesMigrationInvalidPackageJsonWarningFormat);
            }

            return ValidationResultInfo.Success;
        }

        protected override INativeScriptVersionsMetadata Create(string frameworkMetadata)
        {
            return NativeScriptVersionsMetadata.FromJson(frameworkMetadata);
        }

        private async Task<bool> ValidatePackageJsonAsync(IWelmelinProject project)
        {
            var packageJsonModel = await this.PackageJsonService.GetPackageJsonModelAsync(project);
            // When local storage has no file at the model's reference, saving writes it and true
            // is returned without consulting IsValid; otherwise the model is loaded a second time
            // and its IsValid is the result.
            if (!this.LocalStorage.Exists(packageJsonModel.FileReference))
            {
                await packageJsonModel.SaveAsync();
                return true;
            }

            packageJsonModel = await this.PackageJsonService.GetPackageJsonModelAsync(project);

            return packageJsonModel.IsValid;
        }
    }
}
