/*
 * Stores options for each request in HttpRequestMessage.Properties under fixed string keys: upload
 * and download progress reporters, a timeout and an IsPure flag. It also sets the headers used for
 * cache validation. The getters return null, false or TimeSpan.Zero when nothing was set.
 */
using System;
using System.ComponentModel;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.ServerClient;

[EditorBrowsable(EditorBrowsableState.Never)]
public static class HttpRequestMessageExtensions
{
    private const string EgressProgressKey = "Welmelin_EgressProgress";
    private const string IngressProgressKey = "Welmelin_IngressProgress";
    private const string TimeoutKey = "Welmelin_Timeout";
    private const string IsPureKey = "Welmelin_IsPure";
    public static void SetEgressProgress(this System.Net.Http.HttpRequestMessage request, IProgress<Percentage> progress)
    {
        request.Properties[EgressProgressKey] = progress;
    }

    public static IProgress<Percentage> GetEgressProgress(this System.Net.Http.HttpRequestMessage request)
    {
        object progress = null;
        request.Properties.TryGetValue(EgressProgressKey, out progress);
        // The as cast returns null both when the key is absent and when the stored object is not
        // an IProgress<Percentage>.
        return progress as IProgress<Percentage>;
    }

    public static void SetIngressProgress(this System.Net.Http.HttpRequestMessage request, IProgress<Percentage> progress)
    {
        request.Properties[IngressProgressKey] = progress;
    }

    public static IProgress<Percentage> GetIngressProgress(this System.Net.Http.HttpRequestMessage request)
    {
        object progress = null;
        request.Properties.TryGetValue(IngressProgressKey, out progress);
        return progress as IProgress<Percentage>;
    }

    public static void SetTimeout(this System.Net.Http.HttpRequestMessage request, TimeSpan timeout)
    {
        request.Properties[TimeoutKey] = timeout;
    }

    public static bool TryGetTimeout(this System.Net.Http.HttpRequestMessage request, out TimeSpan timeout)
    {
        timeout = TimeSpan.Zero;
        object time = null;
        if (request.Properties.TryGetValue(TimeoutKey, out time))
        {
            // Uses a direct cast, so a value under this key that is not a TimeSpan throws
            // InvalidCastException. Within this class only SetTimeout writes the key.
            timeout = (TimeSpan)time;
            return true;
        }

        return false;
    }

    public static void SetIsPure(this System.Net.Http.HttpRequestMessage request, bool isPure)
    {
        request.Properties[IsPureKey] = isPure;
    }

    public static bool GetIsPure(this System.Net.Http.HttpRequestMessage request)
    {
        object politeParam;
        // Returns false when the key is missing, and otherwise returns the stored flag.
        return request.Properties.TryGetValue(IsPureKey, out politeParam) && (bool)politeParam;
    }

    public static void SetCacheHeader(this System.Net.Http.HttpRequestMessage request, string hash)
    {
        // With no hash there is nothing to validate, so the request asks for a fresh response with
        // Cache-Control: no-cache instead.
        if (String.IsNullOrEmpty(hash))
        {
            request.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue()
            {
                NoCache = true
            };

            return;
        }

        // EntityTagHeaderValue needs a quoted tag, so the hash abc becomes "\"abc\"". An unquoted
        // value would throw FormatException.
        var hashValue = String.Format("\"{0}\"", hash);
        var ifNoneMatchValue = new System.Net.Http.Headers.EntityTagHeaderValue(hashValue);
        // Add appends to the list, so calling this twice puts two entity tags in If-None-Match.
        request.Headers.IfNoneMatch.Add(ifNoneMatchValue);
    }
}
