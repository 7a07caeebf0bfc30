using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI
{
    /// <summary>
    /// Builds the project and runs it on the given devices for the given platforms.
    /// </summary>
    public interface IBuildAndDeployService
    {
        Task BuildAndRunAsync(IEnumerable<IMobileDevice> devices, IEnumerable<DevicePlatform> platforms, BuildRequestData buildRequestData);

        event EventHandler BuildAndDeployStarted;

        event EventHandler BuildAndDeployCompleted;

        event EventHandler BuildAndDeployFailed;
    }
}
