/*
 * Compares tenants by Id with ordinal rules that ignore case. The private constructor means
 * callers can only use the single Default instance, which is created lazily.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Common.Data
{
  public sealed class TenantEqualityComparer : EqualityComparer<Tenant>
  {
    private static readonly Lazy<TenantEqualityComparer> defaultValue =
                                new Lazy<TenantEqualityComparer>(() => new TenantEqualityComparer());

    private TenantEqualityComparer()
    {
    }

    public static TenantEqualityComparer Default
    {
      get
      {
        return defaultValue.Value;
      }
    }

    public override bool Equals(Tenant x, Tenant y)
    {
      // Two nulls are equal and one null is not, so Id is read only when both tenants exist.
      return (x == null && y == null) ||
             (x != null && y != null && x.Id.Equals(y.Id, StringComparison.OrdinalIgnoreCase));
    }

    public override int GetHashCode(Tenant obj)
    {
      if (obj == null)
      {
        return 0;
      }

      // Uses the same case-insensitive ordinal rules as Equals, so "ABC" and "abc" hash alike.
      return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Id);
    }
  }
}
