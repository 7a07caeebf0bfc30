using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using Telerik.BlackDragon.Client.Collections;

namespace Telerik.BlackDragon.Client.Simulator.Services.ExecuteProcessors
{
    /// Processes all requests that provides resources served by the local file system.
    /// All calls to local://simulator/ are handled by this class. Different implementations of ISourceProcessor 
    /// might handle different source urls of the request depending on the implementation's TryProcess implementation. In addition,
    /// different urls could be handled by the same ISourceProcessor implementation.
    public class LocalUrlRequestProcessor : IRequestProcessor, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Processors are kept in the order DefaultOrderer gives. The first whose TryProcess
        /// returns true answers the request.
        /// </summary>
        private readonly OrderedObservableCollection<ISourceProcessor> sourceProcessorsCollection;

        [ImportMany]
        public IEnumerable<ISourceProcessor> SourceProcessors
        {
            get;
            set;
        }

        public LocalUrlRequestProcessor()
        {
            this.sourceProcessorsCollection = new OrderedObservableCollection<ISourceProcessor>(new DefaultOrderer<ISourceProcessor>());
        }

        public HttpResponseMessage HandleRequest(string requestUrl)
        {
            // Unescaped before the prefix test, so processors get decoded names: "my%20file.js"
            // becomes "my file.js".
            var fullyQualifiedUriString = Uri.UnescapeDataString(requestUrl);

            if (fullyQualifiedUriString.StartsWith("local://simulator/"))
            {
                return this.GetLocalResponse(fullyQualifiedUriString);
            }

            return new HttpResponseMessage(HttpStatusCode.NotImplemented);
        }

        /// <summary>
        /// Filled once SourceProcessors has been imported. Until then no processor matches, and
        /// requests get 404.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.sourceProcessorsCollection.AddRange(this.SourceProcessors);
        }

        private static string GetRelativeUrl(string url)
        {
            return url.Substring("local://simulator/".Length).Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
        }

        private HttpResponseMessage GetLocalResponse(string resourceUrl)
        {
            var statusCode = HttpStatusCode.NotFound;
            var response = new HttpResponseMessage(statusCode);
            var relativeUrl = LocalUrlRequestProcessor.GetRelativeUrl(resourceUrl);
            Stream content = Stream.Null;

            // An empty relative path answers 404 without asking any processor. Any stops at the
            // first success, so statusCode and content come from that call alone.
            if (!String.IsNullOrEmpty(relativeUrl) && this.sourceProcessorsCollection.Any(item => item.TryProcess(relativeUrl, out statusCode, out content)))
            {
                response.StatusCode = statusCode;
                response.Content = new StreamContent(content);
                // Lets pages from any origin read these responses.
                response.Headers.Add("Access-Control-Allow-Origin", "*");
            }

            return response;
        }
    }
}
