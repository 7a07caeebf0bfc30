/*
 * Adapts a caller-supplied HttpClient to the SignalR client's IHttpClient contract, so the
 * connection's GET and POST requests go through that client. Get and Post build an
 * HttpRequestMessage and wrap it as an IRequest. The SignalR callback sets headers through that
 * wrapper, and the message is then sent on a thread-pool task. The response body stream comes back
 * wrapped as an IResponse. SetRequestHeaders copies only the Accept, Content-Type, Content-Length
 * and User-Agent headers onto the message and drops the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using Microsoft.AspNet.SignalR.Client.Http;

namespace SignalRClient
{
  public class SignalRHttpClient : IHttpClient
  {
    private readonly HttpClient httpClient;

    public SignalRHttpClient(HttpClient httpClient)
    {
      this.httpClient = httpClient;
    }

    /// <summary>
    /// No connection state is kept here; the injected HttpClient is used as it was configured.
    /// </summary>
    public void Initialize(IConnection connection)
    {
    }

    public Task<IResponse> Get(string url, Action<IRequest> prepareRequest, bool isLongRunning)
    {
      var httpRequestMessage = new HttpRequestMessage(HttpMethod.Get, url);
      return this.CreateRequest(httpRequestMessage, prepareRequest);
    }

    public Task<IResponse> Post(string url, Action<IRequest> prepareRequest, IDictionary<string, string> postData, bool isLongRunning)
    {
      var httpRequestMessage = new HttpRequestMessage(HttpMethod.Post, url);
      // With null postData the request has no body; otherwise the pairs are form-encoded, so {a:1,
      // b:2} becomes a=1&b=2.
      if (postData != null)
        httpRequestMessage.Content = new FormUrlEncodedContent(postData);

      return this.CreateRequest(httpRequestMessage, prepareRequest);
    }

    private Task<IResponse> CreateRequest(HttpRequestMessage httpRequestMessage, Action<IRequest> prepareRequest)
    {
      var request = new HttpRequestMessageWrapper(httpRequestMessage);
      // The callback runs synchronously before the task starts, so any headers it sets are already
      // on the message when SendAsync reads it.
      prepareRequest(request);

      return Task.Run<IResponse>(async () =>
      {
        var httpResponseMessage = await this.httpClient.SendAsync(httpRequestMessage);
        // A status outside 200-299 throws HttpRequestException here, which faults the task
        // returned to SignalR instead of handing back an error body.
        httpResponseMessage.EnsureSuccessStatusCode();
        var stream = await httpResponseMessage.Content.ReadAsStreamAsync();

        // Only the body stream is kept, so disposing this response closes the stream but does not
        // dispose the HttpResponseMessage itself.
        return new HttpResponseMessageWrapper(stream);
      });
       
    }

    private class HttpResponseMessageWrapper : IResponse
    {
      private readonly System.IO.Stream responseStream;

      public HttpResponseMessageWrapper(System.IO.Stream responseStream)
      {
        this.responseStream = responseStream;
      }

      public void Dispose()
      {
        this.responseStream.Dispose();
      }

      public System.IO.Stream GetStream()
      {
        return this.responseStream;
      }
    }

    private class HttpRequestMessageWrapper : IRequest
    {
      private readonly HttpRequestMessage httpRequestMessage;

      /// <summary>
      /// Keys are HttpRequestHeader member names such as "ContentType" and "UserAgent", so an
      /// incoming key matches only when spelled exactly that way, with no hyphen and the same case.
      /// </summary>
      private readonly IDictionary<string, Action<HttpRequestMessageWrapper, string>> restrictedHeadersSet =
        new Dictionary<string, Action<HttpRequestMessageWrapper, string>>
        {
          {
            System.Net.HttpRequestHeader.Accept.ToString(),
            (request, value) => request.Accept = value
          },
          {
            System.Net.HttpRequestHeader.ContentType.ToString(),
            (request, value) => request.ContentType = value
          },
          {
            System.Net.HttpRequestHeader.ContentLength.ToString(),
            (request, value) => request.ContentLength = value
          },
          {
            System.Net.HttpRequestHeader.UserAgent.ToString(),
            (request, value) => request.UserAgent = value
          }
        };

      public HttpRequestMessageWrapper(HttpRequestMessage httpRequestMessage)
      {
        this.httpRequestMessage = httpRequestMessage;
      }

      public void SetRequestHeaders(IDictionary<string, string> headers)
      {
        foreach (var header in headers)
        {
          Action<HttpRequestMessageWrapper, string> setRestrictedHeaderValue;
          // Headers whose key is not in the map are skipped silently.
          if (this.restrictedHeadersSet.Keys.Contains(header.Key) &&
              this.restrictedHeadersSet.TryGetValue(header.Key, out setRestrictedHeaderValue))
          {
            setRestrictedHeaderValue(this, header.Value);
          }
        }
      }

      public void Abort()
      {
      }

      public string UserAgent
      {
        get { return this.httpRequestMessage.Headers.GetValues("User-Agent").FirstOrDefault(); }
        // Removing first replaces any earlier value instead of appending to it. The value is split
        // on ", ", so "A, B" is stored as two entries.
        set
        {
          this.httpRequestMessage.Headers.Remove("User-Agent");
          this.httpRequestMessage.Headers.Add("User-Agent", value.Split(new[] { ", " }, StringSplitOptions.None));
        }
      }

      public string Accept
      {
        // The getter rejoins the values with ", ", so setting "a, b" reads back as "a, b".
        get { return string.Join(", ", this.httpRequestMessage.Headers.GetValues("Accept")); }
        set
        {
          this.httpRequestMessage.Headers.Remove("Accept");
          this.httpRequestMessage.Headers.Add("Accept", value.Split(new[] { ", " }, StringSplitOptions.None));
        }
      }

      public string ContentType
      {
        // Content-Type and Content-Length belong to the content headers, not the request headers,
        // so they are read and written on Content.
        get { return string.Join(", ", this.httpRequestMessage.Content.Headers.GetValues("Content-Type")); }
        set
        {
          this.httpRequestMessage.Content.Headers.Remove("Content-Type");
          this.httpRequestMessage.Content.Headers.Add("Content-Type", value.Split(new[] { ", " }, StringSplitOptions.None));
        }
      }

      public string ContentLength
      {
        get { return string.Join(", ", this.httpRequestMessage.Content.Headers.GetValues("Content-Length")); }
        set
        {
          this.httpRequestMessage.Content.Headers.Remove("Content-Length");
          this.httpRequestMessage.Content.Headers.Add("Content-Length", value.Split(new[] { ", " }, StringSplitOptions.None));
        }
      }

      /// <summary>
      /// Per-request proxy, credentials and cookies are not offered; any access throws, so these
      /// must be configured on the injected HttpClient.
      /// </summary>
      public IWebProxy Proxy { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

      public ICredentials Credentials { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

      public CookieContainer CookieContainer { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    }
  }
}
