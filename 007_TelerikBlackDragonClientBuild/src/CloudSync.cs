/*
 * Uploads the packaged project file to the cloud build service and configures it with the app
 * identifier and the incremental flag. A missing package is accepted only for an incremental
 * build, where the task does nothing and succeeds. Otherwise it throws, and the base class logs
 * the failure and returns false.
 */
using System;
using Microsoft.Build.Framework;
using Telerik.BlackDragon.Client.Build.Services;
using Telerik.BlackDragon.Client.SelnoRex.Core;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Filtering;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Build
{
    using System.ComponentModel.Composition;

    public class CloudSync : CloudTaskBase
    {
		public CloudSync()
		{
		}
		
        [Required]
        public string PackageFile { get; set; }

        [Required]
        public string ProjectName { get; set; }

        [Required]
        public string ProjectGuid { get; set; }

        [Required]
        public string AppIdentifier { get; set; }

        [Required]
        public bool IsIncrementalBuild { get; set; }

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        protected override bool ExecuteAfterCheckingIdentity()
        {
            if (this.FileSystemHelper.FileExists(this.PackageFile))
            {
                var buildService = new BuildService(this.HttpServiceContext, Logger);
                // The app identifier goes to the upload call rather than into the project info,
                // whose third argument is null here.
                var projectInfo = ProjectInfoCreator.FromProjectName(ProjectName, ProjectGuid, null);
                // Wait blocks until the upload finishes; a failure surfaces as AggregateException,
                // which ExecuteCore catches and logs.
                buildService.UploadAndConfigurePackageAsync(projectInfo, PackageFile, AppIdentifier, IsIncrementalBuild).Wait();
            }
            else if (!this.IsIncrementalBuild)
            {
                throw new Exception(string.Format("This is not a partial build and the package for upload is missing: {0}", this.PackageFile));
            }

            return true;
        }
    }
}
