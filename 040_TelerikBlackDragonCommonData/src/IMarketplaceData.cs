using System.Collections.Generic;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// The file is named for marketplace plugins, but the type declared here is IMarketplaceData.
    /// </summary>
    public interface IMarketplaceData
    {
        MarketplacePluginPublisher Publisher { get; set; }

        IEnumerable<string> Authors { get; set; }

        int DownloadsCount { get; set; }

        string SupportedVersion { get; set; }
    }
}
