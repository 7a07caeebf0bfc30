/*
 * Contract for a remote service that lists applications ready for upload for given credentials,
 * and uploads a package, given as a relative path or as a URI, to an application picked by its
 * integer id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.ITMSTransporterService;


namespace Telerik.BlackDragon.Client.Mobile.iOS.Services
{
    public interface IRemoteITMSTransporterService
    {
        Task<IEnumerable<Application>> GetApplicationsReadyForUpload(string username, string password);

        Task UploadApplication(ApplicationProjectInfo projectInfo, string relativePackagePath, string username, string password, int adamId);

        Task UploadApplication(ApplicationProjectInfo projectInfo, System.Uri packageUri, string username, string password, int adamId);
    }
}
