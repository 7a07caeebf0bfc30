/*
 * Models a framework release as a three-part Version with an optional display label and
 * per-platform build tool versions, and a NativeScript subclass adds a modules version. Equality
 * and hashing look only at Version. Two instances with different labels, build tools or modules
 * versions therefore compare equal.
 */
using System;
using System.Collections.Generic;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Common.Data
{
  public class NativeScriptFrameworkVersion : FrameworkVersion
  {
    public System.Version ModulesVersion { get; set; }

    public NativeScriptFrameworkVersion(int major, int minor, int build, string displayName = null) : base(major, minor, build, displayName)
    {
    }
  }

  public class FrameworkVersion : IEquatable<FrameworkVersion>
  {
    private string displayName;

    public Version Version { get; set; }

    public IDictionary<DevicePlatform, Version> BuildTools { get; set; }

    public string DisplayName
    {
      // Without a label the version text is shown, so new FrameworkVersion(5, 2, 0) displays
      // "5.2.0".
      get => !string.IsNullOrEmpty(displayName) ? displayName : this.Version.ToString();
      set { displayName = value; }
    }

    public FrameworkVersion(int major, int minor, int build, string displayName = null)
    {
      Version = new Version(major, minor, build);
      DisplayName = displayName;
    }

    public override string ToString()
    {
      return DisplayName;
    }

    public override int GetHashCode()
    {
      int res = 17;
      res = res * 23 + (Version != null ? Version.GetHashCode() : 0);
      return res;
    }

    public bool Equals(FrameworkVersion other)
    {
      if (ReferenceEquals(null, other))
      {
        return false;
      }

      if (ReferenceEquals(this, other))
      {
        return true;
      }

      // Static object.Equals treats two null versions as equal and then uses Version's own value
      // comparison.
      return Equals(Version, other.Version);
    }

    public override bool Equals(object obj)
    {
      // A subclass instance passes the cast, so a NativeScriptFrameworkVersion can equal a plain
      // FrameworkVersion with the same Version.
      return Equals(obj as FrameworkVersion);
    }
  }
}
