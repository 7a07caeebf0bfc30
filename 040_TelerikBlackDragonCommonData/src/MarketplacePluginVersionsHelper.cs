/*
 * Chooses the Cordova or NativeScript plugin data types from a framework name.
 */
using Telerik.BlackDragon.Common.Data.NativeScript;

namespace Telerik.BlackDragon.Common.Data
{
  public static class MarketplacePluginVersionsHelper
  {
    public static MarketplacePluginVersionsDataBase GetMarketplacePluginVersions(string framework)
    {
      // Compared ordinally without case, so "cordova" matches; any other name, unknown ones
      // included, yields the NativeScript type.
      if (framework.EqualsOrdinalIgnoreCase("Cordova"))
      {
        return new CordovaMarketplacePluginVersionsData();
      }
      else
      {
        return new NativeScriptMarketplacePluginVersionsData();
      }
    }

    public static IMarketplacePluginData GetMarketplacePluginVersion(string framework)
    {
      if (framework.EqualsOrdinalIgnoreCase("Cordova"))
      {
        return new CordovaMarketplacePluginData();
      }
      else
      {
        return new NativeScriptMarketplacePluginData();
      }
    }
  }
}
