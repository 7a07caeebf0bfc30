/*
 * Adapts the browser control's resource-request arguments to the UI.RequestResourceEventArgs type,
 * reading Url through and routing every RespondWith overload to the wrapped arguments. The shorter
 * overloads chain into the five-argument one, which alone calls the control.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Telerik.BlackDragon.Client.Modules.WebBrowser
{
    public class WebBrowserRequestResourceEventArgs : UI.RequestResourceEventArgs
    {
        private readonly Welmelin.CefGlue.WPF.RequestResourceEventArgs args;

        public override string Url
        {
            get { return args.Url; }
        }

        public WebBrowserRequestResourceEventArgs(Welmelin.CefGlue.WPF.RequestResourceEventArgs args)
        {
            this.args = args;
        }

        /// <summary>
        /// Defaults to empty status text and HttpStatusCode.OK, then to an empty header dictionary
        /// in the next overload.
        /// </summary>
        public override void RespondWith(Stream stream, string mimeType)
        {
            this.RespondWith(stream, mimeType, string.Empty, HttpStatusCode.OK);
        }

        public override void RespondWith(Stream stream, string mimeType, string statusText, HttpStatusCode statusCode)
        {
            this.RespondWith(stream, mimeType, statusText, statusCode, new Dictionary<string, string>());
        }

        public override void RespondWith(Stream stream, string mimeType, string statusText, HttpStatusCode statusCode, IDictionary<string, string> responseHeaders)
        {
            args.RespondWith(stream, mimeType, statusText, statusCode, responseHeaders);
        }
    }
}
