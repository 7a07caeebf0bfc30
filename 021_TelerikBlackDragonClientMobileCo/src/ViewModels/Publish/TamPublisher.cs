/*
 * Publishes a built package to the app store in two steps: it checks that the store exists, then
 * uploads the package. Before each step it reports the step name through setPublishStep. Failures
 * come back as a PublishActionSummary with Failiure status and a message instead of being thrown.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Properties;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.TamService;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish
{
	[Export(typeof(ITamPublisher))]
	public class TamPublisher : ITamPublisher
	{
		[Import]
		public IContextProvider<IDeploymentContext> DeploymentContextProvider { get; set; }
		[Import]
		public ITamService TamService { get; set; }
		[Import]
		public ILogger Logger { get; set; }

		public async Task<PublishActionSummary> PublishAsync(PackageBuildResult package, PublishSettings settings, Action<string> setPublishStep)
		{
			// The upload runs only when the check returns Success; otherwise the check's failure
			// summary is returned unchanged.
			var connectingResult = await this.ExecuteVerifyStoreAsync(setPublishStep);

			if(connectingResult.ActionStatus != PublishActionStatus.Success)
			{
				return connectingResult;
			}

			return await this.UploadApplicationAsync(package, settings, setPublishStep);
		}

		private async Task<PublishActionSummary> ExecuteVerifyStoreAsync(Action<string> setPublishStep)
		{
			setPublishStep(Resources.ConnectingToAppManager);

			try
			{
				await this.TamService.VerifyStoreCreated();
			}
			catch(Exception e)
			{
				// Any error is logged, and the user sees one fixed connection message instead of
				// the exception text.
				this.Logger.LogException(e);
				return new PublishActionSummary(PublishActionStatus.Failiure,
					Resources.CannotConnectToAppManager);
			}

			return PublishActionSummary.Success;
		}

		private async Task<PublishActionSummary> UploadApplicationAsync(PackageBuildResult package, PublishSettings settings, Action<string> setPublishStep)
		{
			setPublishStep(Resources.Uploading);

			try
			{
				var projectInfo = this.DeploymentContextProvider.Context.ProjectInfo;

				// URL-style package paths go to the Uri overload and all other paths go to the
				// string overload.
				var uploadTask = package.IsUrlPathFormat() 
					? this.TamService.UploadApplication(projectInfo, settings, package.PackagePathAsUri())
					: this.TamService.UploadApplication(projectInfo, settings, package.PackagePath);
				await uploadTask;
			}
			catch(TamException exception)
			{
				return new PublishActionSummary(PublishActionStatus.Failiure,
					exception.Message);
			}
			catch(UnauthorizedAccessException exception)
			{
				return new PublishActionSummary(PublishActionStatus.Failiure, exception.Message);
			}
			catch(Exception exception)
			{
				return this.HandleException(exception);
			}

			return PublishActionSummary.Success;
		}

		private PublishActionSummary HandleException(Exception exception)
		{
			this.Logger.LogException(exception);
			return new PublishActionSummary(PublishActionStatus.Failiure, Resources.CannotUpload);
		}
	}
}
