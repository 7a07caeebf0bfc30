/*
 * Forwards application upload operations to a remote server. Each public method gets an executor
 * for a service contract from the injected HTTP context, runs one call on it and returns that task
 * unchanged. Listing applications uses the general transporter contract. Both uploads use the
 * application contract and differ only in how the package is given: a relative path or a URI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.ITMSTransporterService;

namespace Telerik.BlackDragon.Client.Mobile.iOS.Services
{
    [Export(typeof(IRemoteITMSTransporterService))]
    public class RemoteITMSTransporterService : IRemoteITMSTransporterService
    {
        [Import]
        internal IHttpServiceContext HttpServiceContext { get; set; }

        public Task<IEnumerable<Application>> GetApplicationsReadyForUpload(string username, string password)
        {
            return this.GetRemoteExecutor().ExecuteAsync((o) => o.GetApplicationsReadyForUpload(username, password));
        }

        public Task UploadApplication(ApplicationProjectInfo projectInfo, string relativePackagePath, string username, string password, int adamId)
        {
            return this.GetApplicationRemoteExecutor().ExecuteAsync((o) => o.UploadApplication(projectInfo, relativePackagePath, username, password, adamId));
        }

        public Task UploadApplication(ApplicationProjectInfo projectInfo, Uri packageUri, string username, string password, int adamId)
        {
            return this.GetApplicationRemoteExecutor().ExecuteAsync((o) => o.UploadApplicationFromUri(projectInfo, packageUri, username, password, adamId));
        }

        /// <summary>
        /// A new executor is requested on each call; nothing is cached here.
        /// </summary>
        private IOperationExecutor<IITMSTransporterServiceContract> GetRemoteExecutor()
        {
            return this.HttpServiceContext.GetExecutor<IITMSTransporterServiceContract>();
        }

        private IOperationExecutor<IApplicationITMSTransporterServiceContract> GetApplicationRemoteExecutor()
        {
            return this.HttpServiceContext.GetExecutor<IApplicationITMSTransporterServiceContract>();
        }
    }
}
