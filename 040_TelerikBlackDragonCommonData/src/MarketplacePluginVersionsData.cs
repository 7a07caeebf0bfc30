/*
 * Groups the versions of one plugin under an identifier, default version and framework, with value
 * equality over all four properties. Versions is compared element by element in order, using
 * MarketplacePluginData equality. The hash combines the same four properties, so instances that
 * compare equal produce the same hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Telerik.BlackDragon.Common.Data
{
  /// <summary>
  /// This class is used only for backwards compatibility with VSE.
  /// </summary>
  [Obsolete("Used for VSE backwards compatibility only.")]
  public class MarketplacePluginVersionsData
  {
    public string Identifier { get; set; }

    public string DefaultVersion { get; set; }

    public string Framework { get; set; }

    public IEnumerable<MarketplacePluginData> Versions { get; set; }

    public bool Equals(MarketplacePluginVersionsData other)
    {
      if (ReferenceEquals(null, other))
      {
        return false;
      }

      if (ReferenceEquals(this, other))
      {
        return true;
      }

      return Equals(this.Identifier, other.Identifier) &&
             Equals(this.DefaultVersion, other.DefaultVersion) &&
             Equals(this.Framework, other.Framework) &&
             this.Versions.SequenceEqual(other.Versions);
    }

    public override bool Equals(object obj)
    {
      // Any object that is not a MarketplacePluginVersionsData becomes null after the cast and
      // compares unequal.
      return this.Equals(obj as MarketplacePluginVersionsData);
    }

    public override int GetHashCode()
    {
      int hash = 17;
      hash = hash * 23 + (this.Identifier != null ? this.Identifier.GetHashCode() : 0);
      hash = hash * 23 + (this.DefaultVersion != null ? this.DefaultVersion.GetHashCode() : 0);
      hash = hash * 23 + (this.Framework != null ? this.Framework.GetHashCode() : 0);
      // Hashes the Versions elements in order.
      hash = hash * 23 + (this.Versions != null ? this.Versions.Aggregate(17, (h, v) => h * 23 + (v != null ? v.GetHashCode() : 0)) : 0);
      return hash;
    }
  }
}
