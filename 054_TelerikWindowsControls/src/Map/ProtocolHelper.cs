/*
 * Chooses the URI scheme and WCF security mode for service calls, and rewrites a URI's leading
 * http or https to match that scheme. Scheme returns the fixed value "http", so SecurityMode
 * evaluates to None.
 */
using System;
using System.Globalization;
using System.ServiceModel;

namespace Telerik.Windows.Controls.Map
{
  public static class ProtocolHelper
  {
    public static string Scheme
    {
		get
		{
			return "http";
		}
    }

    public static BasicHttpSecurityMode SecurityMode
    {
      get
      {
        var mode = BasicHttpSecurityMode.None;

        var scheme = ProtocolHelper.Scheme;
		if ( scheme == Uri.UriSchemeHttps)
        {
          mode = BasicHttpSecurityMode.Transport;
        }

        return mode;
      }
    }

    public static string SetScheme(string uri)
    {
      var lowerUri = uri.ToLower(CultureInfo.InvariantCulture);

      if (lowerUri.StartsWith("http:", StringComparison.Ordinal))
      {
        var scheme = ProtocolHelper.Scheme;
		if (scheme == Uri.UriSchemeHttps)
        {
          // Replace "http" with "https"
		  uri = scheme + uri.Substring(4);
        }
      }
      else if (lowerUri.StartsWith("https:", StringComparison.Ordinal))
      {
        var scheme = ProtocolHelper.Scheme;
        if (scheme == Uri.UriSchemeHttp)
          uri = scheme + uri.Substring(5); // Replace "https" with "http"
      }

      return uri;
    }
  }
}
