/*
 * Holds a build's outcome, its LiveSync token and its package results per platform, and checks
 * whether that outcome can be used for one platform.
 */
using System.Collections.Generic;

using Telerik.BlackDragon.Client.Mobile.Properties;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile
{
    public class BuildSummary
    {
        public TargetResultStatus Status { get; set; }

        public string LiveSyncToken { get; set; }

        public IDictionary<DevicePlatform, PackageBuildResult> BuildResultByPlatform { get; set; }

        /// <summary>
        /// Returns true only when Status is Success, a token is present and results exist for the
        /// platform. Otherwise message gets the BuildFailed text for a non-success status, or the
        /// BuildErrors text when the token or the platform's result is missing.
        /// </summary>
        public bool Validate(DevicePlatform platform, out string message)
        {
            message = null;
                if (this.Status != TargetResultStatus.Success)
                {
                    message = string.Format(Resources.BuildFailed, platform);
                }
                else if (string.IsNullOrEmpty(this.LiveSyncToken) || this.BuildResultByPlatform == null || !this.BuildResultByPlatform.ContainsKey(platform))
                {
                    message = string.Format(Resources.BuildErrors, platform);
                }

                return string.IsNullOrEmpty(message);
        }
    }
}
