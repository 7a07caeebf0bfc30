using System.IO;

using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Modules.IdentityStore.CertificationManagement
{
    /// <summary>
    /// Specifies extension methods for <see cref="IFileDialogService"/>.
    /// </summary>
    public static class FileDialogServiceExtensions
    {
        /// <summary>
        /// Saves certificate request to the to file with certificate signing request filter.
        /// </summary>
        public static void SaveCertificateRequest(this IFileDialogService fileDialogService, Stream request)
        {
            var certificateSigningRequestFilter = new FileTypeFilter("Certificate Signing Request", "csr");
            // A null stream means the user cancelled the dialog; nothing is written.
            using (var fileStream = fileDialogService.OpenWrite(certificateSigningRequestFilter))
            {
                if (fileStream != null)
                {
                    // Copies from the request's current position, so a stream already read to the
                    // end writes an empty file. The caller keeps ownership of the request stream.
                    request.CopyTo(fileStream);
                }
            }
        }
    }
}
