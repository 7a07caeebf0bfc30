using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI
{
    /// <summary>
    /// Builds the current project in the cloud and installs the result on devices.
    /// </summary>
    public interface IBuildAndDeployService
    {
        event EventHandler BuildAndDeployStarted;

        event EventHandler BuildAndDeployCompleted;

        event EventHandler BuildAndDeployFailed;

        Task BuildAndRunAsync(IEnumerable<IMobileDevice> devices, IEnumerable<DevicePlatform> platforms, BuildRequestData buildRequestData);
    }
}
