using System.Collections.Generic;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// A plugin as the marketplace lists it.
    /// </summary>
    public interface IMarketplacePluginData : IPluginData
    {
        MarketplacePluginPublisher Publisher { get; set; }

        IEnumerable<string> Authors { get; set; }

        int DownloadsCount { get; set; }

        string SupportedVersion { get; set; }
    }
}
