/*
 * Forwards Kendo package queries and package changes to a remote service through executors
 * obtained from the imported HTTP service context. Listing downloadable packages goes through the
 * general Kendo contract, while reading or changing a project's current package goes through the
 * application-scoped contract. Each call asks the context for an executor again instead of keeping
 * one. HttpServiceContext must be set by composition before any method runs.
 */
namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Services
{
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Threading.Tasks;
	using Telerik.BlackDragon.Client.ServerClient;
	using Telerik.BlackDragon.Common.Data;
	using Telerik.BlackDragon.Common.Data.KendoService;

	[Export(typeof(IKendoPackagesService))]
	public class KendoPackagesService : IKendoPackagesService
	{
		[Import]
		public IHttpServiceContext HttpServiceContext { get; set; }

		public Task<IEnumerable<KendoDownloadablePackageData>> GetPackages()
		{
			var operationExecutor = this.GetRemoteExecutor();

			return operationExecutor.ExecuteAsync(c => c.GetPackages());
		}

		public Task<KendoPackageData> GetCurrentPackage(ApplicationProjectInfo projectInfo)
		{
			var operationExecutor = this.GetApplicationRemoteExecutor();

			return operationExecutor.ExecuteAsync(c => c.GetCurrentPackage(projectInfo));
		}

		public Task ChangeKendoPackage(ApplicationProjectInfo projectInfo, KendoDownloadablePackageData package)
		{
			var operationExecutor = this.GetApplicationRemoteExecutor();

			// Only the package Id is sent to the service, so package must not be null.
			return operationExecutor.ExecuteAsync(c => c.ChangeKendoPackage(projectInfo, package.Id));
		}

		private IOperationExecutor<IKendoServiceContract> GetRemoteExecutor()
		{
			var remoteExecutor = this.HttpServiceContext.GetExecutor<IKendoServiceContract>();
			return remoteExecutor;
		}

		private IOperationExecutor<IApplicationKendoServiceContract> GetApplicationRemoteExecutor()
		{
			var remoteExecutor = this.HttpServiceContext.GetExecutor<IApplicationKendoServiceContract>();
			return remoteExecutor;
		}
	}
}
