/*
 * Downloads a file without progress or cancellation by passing Progress<Percentage>.None and
 * CancellationToken.None to the four-argument overload.
 */
using System;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Services
{
    public static class RemoteFileHelperExtensions
    {
        public static Task DownloadFileAsync(this IRemoteFileHelper remoteFileHelper, Uri uri, string fileName)
        {
            return remoteFileHelper.DownloadFileAsync(uri, fileName, Progress<Percentage>.None, System.Threading.CancellationToken.None);
        }
    }
}
