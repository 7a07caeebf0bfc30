/*
 * Wraps a CEF request so handlers of the before-load event can add or replace request headers.
 * AddHeader reads the header map, sets one entry and writes the whole map back.
 */
using System;
using System.Runtime.Remoting.Messaging;
using Xilium.CefGlue;

namespace Welmelin.CefGlue.WPF
{
    public class BeforeResourceLoadEventArgs : EventArgs
    {
        private readonly CefRequest request;

        public BeforeResourceLoadEventArgs(CefRequest request)
        {
            this.request = request;
        }

        public void AddHeader(string headerName, string value)
        {
            var headers = request.GetHeaderMap();
            headers[headerName] = value;
            request.SetHeaderMap(headers);
        }
    }
}
