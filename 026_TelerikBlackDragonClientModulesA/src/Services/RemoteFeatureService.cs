/*
 * Fetches the feature identifiers enabled for one account and service type by running the
 * contract's GetFeatures through an executor from the HTTP service context;
 * FeatureAvailabilityService calls it during authorization.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Common.Data.TapService;

namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.Services
{
    [Export(typeof(IRemoteFeatureService))]
	internal class RemoteFeatureService : IRemoteFeatureService
	{
        [Import]
		public IHttpServiceContext HttpServiceContext { get; set; }

		public Task<IEnumerable<string>> GetFeatures(string accountId, string serviceType)
		{
			var serviceExecutor = this.HttpServiceContext.GetExecutor<ITapServiceContract>();
			return serviceExecutor.ExecuteAsync(serviceContract => serviceContract.GetFeatures(accountId, serviceType));
		}
	}
}
