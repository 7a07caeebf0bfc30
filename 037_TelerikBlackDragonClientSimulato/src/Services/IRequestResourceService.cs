/*
 * Handles browser resource requests, plus a hook that runs before a resource loads.
 */
using Telerik.BlackDragon.Client.UI;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    public interface IRequestResourceService
    {
        void ProcessRequest(RequestResourceEventArgs args);

        void BeforeResourceLoad(BeforeResourceLoadingEventArgs args);
    }
}
