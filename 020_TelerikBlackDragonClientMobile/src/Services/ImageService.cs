/*
 * Exports IImageService by forwarding each request to a remote image contract. The executor comes
 * from the imported HTTP service context, which must be set before any call.
 */
namespace Telerik.BlackDragon.Client.Mobile.Services
{
    using System.ComponentModel.Composition;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using Common.Data;
    using Common.Data.ImageService;
    using ServerClient;

    [Export(typeof(IImageService))]
    public class ImageService : IImageService
    {
        [Import]
        public IHttpServiceContext HttpServiceContext { get; set; }

        /// <summary>
        /// Project-bound generation goes through the application-scoped contract, and the project
        /// info, image stream and optional type are passed on unchanged.
        /// </summary>
        public Task<IEnumerable<string>> Generate(ApplicationProjectInfo projectInfo, Stream image, ImageType? type)
        {
            return this.GetApplicationRemoteExecutor().ExecuteAsync(
                serviceContract => serviceContract.Generate(projectInfo, image, type));
        }

        /// <summary>
        /// Archive generation needs no project, so it uses the plain image contract.
        /// </summary>
        public Task<Stream> GenerateArchive(Stream image, ImageType? type)
        {
            return this.GetRemoteExecutor().ExecuteAsync(
                serviceContract => serviceContract.GenerateArchive(image, type));
        }

        private IOperationExecutor<IImageServiceContract> GetRemoteExecutor()
        {
            return this.HttpServiceContext.GetExecutor<IImageServiceContract>();
        }

        private IOperationExecutor<IApplicationImageServiceContract> GetApplicationRemoteExecutor()
        {
            return this.HttpServiceContext.GetExecutor<IApplicationImageServiceContract>();
        }
    }
}
