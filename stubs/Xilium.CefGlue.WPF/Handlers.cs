// Stand-in for the Xilium.CefGlue.WPF client and handlers that tie a Chromium (CEF) browser to its WPF control.
namespace Xilium.CefGlue.WPF
{
    using System;

    /// <summary>
    /// Supplies only a life-span and a display handler. The library's client also returns render
    /// and load handlers, so here no paint reaches HandleViewPaint and no load event reaches the
    /// control.
    /// </summary>
    public class WpfCefClient : CefClient
    {
        private readonly WpfCefLifeSpanHandler lifeSpanHandler;
        private readonly WpfCefDisplayHandler displayHandler;

        public WpfCefClient(WpfCefBrowser owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            this.lifeSpanHandler = new WpfCefLifeSpanHandler(owner);
            this.displayHandler = new WpfCefDisplayHandler(owner);
        }

        protected override CefLifeSpanHandler GetLifeSpanHandler()
        {
            return this.lifeSpanHandler;
        }

        protected override CefDisplayHandler GetDisplayHandler()
        {
            return this.displayHandler;
        }
    }

    public class WpfCefLifeSpanHandler : CefLifeSpanHandler
    {
        private readonly WpfCefBrowser owner;

        public WpfCefLifeSpanHandler(WpfCefBrowser owner)
        {
            this.owner = owner;
        }

        protected override void OnAfterCreated(CefBrowser browser)
        {
            this.owner.HandleAfterCreated(browser);
        }
    }

    public class WpfCefDisplayHandler : CefDisplayHandler
    {
        private readonly WpfCefBrowser owner;

        public WpfCefDisplayHandler(WpfCefBrowser owner)
        {
            this.owner = owner;
        }

        protected override bool OnTooltip(CefBrowser browser, string text)
        {
            return this.owner.OnTooltip(text);
        }
    }

    public class LoadStartEventArgs : EventArgs
    {
        public LoadStartEventArgs(CefFrame frame)
        {
            this.Frame = frame;
        }

        public CefFrame Frame { get; private set; }
    }

    public class LoadEndEventArgs : EventArgs
    {
        public LoadEndEventArgs(CefFrame frame, int httpStatusCode)
        {
            this.Frame = frame;
            this.HttpStatusCode = httpStatusCode;
        }

        public CefFrame Frame { get; private set; }

        public int HttpStatusCode { get; private set; }
    }
}
