/*
 * Exported through MEF as IAppServicesService, this class turns requests about an application's
 * services into remote calls on IApplicationServiceContract. Each public method asks the imported
 * HttpServiceContext for an executor on every call and returns the executor's task unchanged, so
 * HttpServiceContext must be set before either method runs.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Services
{
    [Export(typeof (IAppServicesService))]
    internal class AppServicesService : IAppServicesService
    {
        [Import]
        public IHttpServiceContext HttpServiceContext { get; set; }

        public Task<IEnumerable<ApplicationServiceData>> GetApplicationServices(ApplicationInfo applicationInfo)
        {
            return GetApplicationRemoteExecutor().ExecuteAsync(x => x.GetApplicationServices(applicationInfo, null));
        }

        public Task<ApplicationServiceData> EnableApplicationService(ApplicationInfo appInfo, ApplicationServiceData serviceData)
        {
            return GetApplicationRemoteExecutor().ExecuteAsync(x => x.EnableApplicationService(appInfo, serviceData));
        }

        private IOperationExecutor<IApplicationServiceContract> GetApplicationRemoteExecutor()
        {
            // The cast requires the imported context to also implement IHttpOperationContext;
            // otherwise each call throws an InvalidCastException before any request is made.
            var httpOperationContext = (IHttpOperationContext) HttpServiceContext;
            return httpOperationContext.GetExecutor<IApplicationServiceContract>();
        }
    }
}
