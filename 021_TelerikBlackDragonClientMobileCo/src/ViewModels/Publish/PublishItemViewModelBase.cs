/*
 * Base for publish-page items whose status check returns an already completed task holding
 * FeatureStatus.Available, so no service is consulted unless a subclass overrides it.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.BuildWizard;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish
{
	public abstract class PublishItemViewModelBase : PlatformItemViewModelBase
	{
		public override Task<FeatureStatus> GetStatusAsync()
		{
			return TaskCompletionSource.New(FeatureStatus.Available);
		}
	}
}
