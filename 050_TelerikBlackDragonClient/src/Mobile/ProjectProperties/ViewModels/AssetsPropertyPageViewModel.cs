/*
 * Builds a resource archive from a chosen image and imports its entries into the current project's
 * resources. The image service turns the file's contents and the image type into an archive
 * stream. The imported packages service then writes the archive into the project next to the
 * App_Resources folder, with ImportMode.UpdateExisting. The image service and project context come
 * from the base class; MEF supplies the packages service.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.IO;
using System.IO;
using SharpCompress.Archives;
using SharpCompress.Common;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Mobile.PackageManager;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Mobile.ProjectProperties.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class AssetsPropertyPageViewModel : AssetsPropertyPageViewModelBase
    {
        [Import]
        public IPackagesService PackagesService { get; set; }

        protected override async Task Generate(IFileContents fileContents, ImageType imageType)
        {
            // The source file is opened here and handed directly to the image service, which
            // returns the archive as a stream.
            Stream zipStream = await this.ImageService.GenerateArchive(fileContents.OpenRead(), imageType);
            // SharpCompress archives need a seekable stream, so the generated archive is copied
            // into memory. LeaveStreamOpen leaves disposal of that copy to the outer using.
            using (var stream = zipStream.ToMemoryStream())
            using (var archive = ArchiveFactory.Open(stream, new SharpCompress.Readers.ReaderOptions { LeaveStreamOpen = true }))
            {
                var projectContext = this.ProjectPropertiesContextProvider.Context;
                var project = projectContext.GetProject<WelmelinProjectNode>();
                // The target is the parent directory of the app resources folder, paired with the
                // "App_Resources" name passed in the call below.
                var path = Path.GetDirectoryName(projectContext.Project.GetAppResourcesFolder().Path);
                // The import is awaited inside both using blocks, so the archive and its memory
                // copy stay open until it completes.
                await this.PackagesService.ImportPackageAsync(project, archive, "App_Resources", path, ImportMode.UpdateExisting);
            }
        }
    }
}
