/*
 * Plugin record holding a name, identifier, version, platforms, publisher, authors, download
 * count, supported version and asset lists, with value equality. Equality ignores Name,
 * Identifier, Version, Description, Url, Platforms and Variables. It compares Publisher, the
 * ordered Authors, DownloadsCount, SupportedVersion, Assets and AndroidRequiredPermissions. The
 * hash uses a subset of those fields, so equal instances always hash alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Common.Data
{
  /// <summary>
  /// This class is used only for backwards compatibility with VSE.
  /// </summary>
  [Obsolete("Used for VSE backwards compatibility only.")]
  public class MarketplacePluginData : IEquatable<MarketplacePluginData>
  {
    public string Name { get; set; }

    public string Identifier { get; set; }

    public string Version { get; set; }

    public string Description { get; set; }

    public string Url { get; set; }

    public IEnumerable<DevicePlatform> Platforms { get; set; }

    public IEnumerable<string> Variables { get; set; }

    public MarketplacePluginPublisher Publisher { get; set; }

    public IEnumerable<string> Authors { get; set; }

    public int DownloadsCount { get; set; }

    public string SupportedVersion { get; set; }

    public string[] Assets { get; set; }

    public string[] AndroidRequiredPermissions { get; set; }

    public override bool Equals(object obj)
    {
      // An object of another type casts to null, so the result is false.
      return this.Equals(obj as MarketplacePluginData);
    }

    public bool Equals(MarketplacePluginData other)
    {
      if (ReferenceEquals(null, other))
      {
        return false;
      }

      if (ReferenceEquals(this, other))
      {
        return true;
      }

      return Equals(this.Publisher, other.Publisher) &&
             (this.Authors == null ? other.Authors == null : other.Authors != null && this.Authors.SequenceEqual(other.Authors)) &&
             this.DownloadsCount == other.DownloadsCount &&
             Equals(this.SupportedVersion, other.SupportedVersion) &&
             Equals(this.Assets, other.Assets) &&
             Equals(this.AndroidRequiredPermissions, other.AndroidRequiredPermissions);
    }

    public override int GetHashCode()
    {
      int hash = 17;
      hash = hash * 23 + (this.Publisher != null ? this.Publisher.GetHashCode() : 0);
      // Folds author hashes in order with a multiplier of 31 and counts null names as 0, in line
      // with the ordered comparison in Equals.
      hash = hash * 23 + (this.Authors != null ? this.Authors.Aggregate(0, (h, a) => h * 31 + (a != null ? a.GetHashCode() : 0)) : 0);
      hash = hash * 23 + this.DownloadsCount.GetHashCode();
      hash = hash * 23 + (this.SupportedVersion != null ? this.SupportedVersion.GetHashCode() : 0);
      return hash;
    }
  }
}
