/*
 * Creates browsers for an address with the default settings and raises Created for each one before
 * returning it.
 */
namespace Telerik.BlackDragon.Client.Modules.WebBrowser
{
    using System;
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.UI;
    using Xilium.CefGlue;

    [Export(typeof(IWebBrowserFactory))]
    internal class WebBrowserFactory : IWebBrowserFactory
    {
        public event EventHandler<EventArgs<IWebBrowser>> Created;

        public IWebBrowser Create(string address)
        {
            var browser = new WebBrowser(address, Utilities.DefaultBrowserSettings);
            this.RaiseCreated(browser);

            return browser;
        }

        private void RaiseCreated(IWebBrowser webBrowser)
        {
            // The copied handler cannot become null between the check and the call.
            var @event = this.Created;
            if (@event != null)
            {
                @event(this, new EventArgs<IWebBrowser>(webBrowser));
            }
        }
    }
}
