/*
 * Creates a web browser for an address, and exposes a Created event whose data carries a browser.
 */
namespace Telerik.BlackDragon.Client.UI
{
    using System;

    public interface IWebBrowserFactory
    {
        event EventHandler<EventArgs<IWebBrowser>> Created;

        IWebBrowser Create(string address);
    }
}
