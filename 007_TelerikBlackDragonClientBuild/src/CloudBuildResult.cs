/*
 * A plain data holder that pairs a project path with one output path per device platform.
 */
using System.Collections.Generic;

using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Build
{
    public class CloudBuildResult
    {
        public string ProjectPath { get; set; }

        public IDictionary<DevicePlatform, string> RelativeOutputPaths { get; set; }
    }
}
