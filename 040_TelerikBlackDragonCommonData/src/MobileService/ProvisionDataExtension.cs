/*
 * Extension helpers for provisioning data. They detect a wildcard application identifier and turn
 * stored certificate strings into X509Certificate2 objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Telerik.BlackDragon.Common.Data.MobileService
{
  public static class ProvisionDataExtension
  {
    public static bool IsWildcard(this ProvisionData provision)
    {
      // "com.example.*" is a wildcard; any identifier not ending in '*' is not.
      return provision.ApplicationIdentifier.EndsWith("*");
    }

    public static IEnumerable<X509Certificate2> GetX509Certificates(this ProvisionData provision)
    {
      // Select is deferred, so each Base64 string is decoded only during enumeration, and invalid
      // Base64 throws FormatException at that point.
      return provision.Certificates.Select(c => new X509Certificate2(Convert.FromBase64String(c)));
    }
  }
}
