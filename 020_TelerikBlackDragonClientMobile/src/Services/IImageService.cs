/*
 * Generates images from a source stream and an optional image type. The result is either a
 * sequence of strings for a project or an archive stream.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;
using System.IO;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    public interface IImageService
    {
        Task<IEnumerable<string>> Generate(ApplicationProjectInfo projectInfo, Stream image, ImageType? type);

        Task<Stream> GenerateArchive(Stream image, ImageType? type);
    }
}
