/*
 * Contract for listing an application's services and enabling one, both asynchronous and returning
 * ApplicationServiceData results.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Services
{
    public interface IAppServicesService
    {
        Task<IEnumerable<ApplicationServiceData>> GetApplicationServices(ApplicationInfo applicationInfo);

        Task<ApplicationServiceData> EnableApplicationService(ApplicationInfo appInfo, ApplicationServiceData serviceData);
    }
}
