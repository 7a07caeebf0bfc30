using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net.Http;
using Xilium.CefGlue;

namespace Welmelin.CefGlue.WPF
{
    /// <summary>
    /// Serves local:// requests from the RequestResource listeners of the requesting browser's control; a URL no
    /// listener answers is not handled here.
    /// </summary>
    public class WelmelinWpfAppSchemeHandlerFactory : CefSchemeHandlerFactory
    {
        private readonly WelmelinWpfCefBrowser owner;

        public WelmelinWpfAppSchemeHandlerFactory(WelmelinWpfCefBrowser owner)
        {
            this.owner = owner;
        }

        protected override CefResourceHandler Create(CefBrowser browser, CefFrame frame, string schemeName, CefRequest request)
        {
            HttpResponseMessage response;
            // The scheme has one factory for all browsers, so a request goes to the control whose
            // client made the requesting browser; one that comes from no browser goes to the owner.
            var client = browser != null ? browser.GetHost().GetClient() as WelmelinWpfCefClient : null;
            var target = client != null ? client.Owner : this.owner;
            return target.TryProcessRequest(request.Url, out response) ? new ResponseResourceHandler(response) : null;
        }

        /// <summary>
        /// Streams one prepared response to CEF.
        /// </summary>
        private sealed class ResponseResourceHandler : CefResourceHandler
        {
            private readonly HttpResponseMessage response;
            private Stream content;

            public ResponseResourceHandler(HttpResponseMessage response)
            {
                this.response = response;
            }

            protected override bool ProcessRequest(CefRequest request, CefCallback callback)
            {
                this.content = this.response.Content.ReadAsStreamAsync().Result;
                callback.Continue();
                return true;
            }

            /// <summary>
            /// The length is sent only for a stream that knows it; -1 tells CEF to read until the end.
            /// </summary>
            protected override void GetResponseHeaders(CefResponse response, out long responseLength, out string redirectUrl)
            {
                response.Status = (int)this.response.StatusCode;
                response.StatusText = this.response.ReasonPhrase;
                response.MimeType = this.response.Content.Headers.ContentType.MediaType;

                var headers = new NameValueCollection();
                foreach (var header in this.response.Headers)
                {
                    headers.Add(header.Key, string.Join(", ", header.Value.ToArray()));
                }

                response.SetHeaderMap(headers);
                responseLength = this.content.CanSeek ? this.content.Length : -1;
                redirectUrl = null;
            }

            protected override bool ReadResponse(Stream response, int bytesToRead, out int bytesRead, CefCallback callback)
            {
                var buffer = new byte[bytesToRead];
                bytesRead = this.content.Read(buffer, 0, bytesToRead);
                response.Write(buffer, 0, bytesRead);
                return bytesRead > 0;
            }

            protected override void Cancel()
            {
                if (this.content != null)
                {
                    this.content.Dispose();
                }
            }
        }
    }
}
