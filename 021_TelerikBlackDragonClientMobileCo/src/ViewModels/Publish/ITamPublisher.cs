/*
 * Declares an asynchronous contract that publishes a package build result under given settings,
 * takes a string callback, and returns a publish summary.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data.TamService;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Publish
{
    public interface ITamPublisher
    {
        Task<PublishActionSummary> PublishAsync(PackageBuildResult package, PublishSettings settings, Action<string> setPublishStep);
    }
}
