/*
 * Downloads a URI to a named file asynchronously, taking a Percentage progress sink and a
 * cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Services
{
    public interface IRemoteFileHelper
    {
        Task DownloadFileAsync(Uri uri, string fileName, IProgress<Percentage> progress, CancellationToken cancellationToken);
    }
}
