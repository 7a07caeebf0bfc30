namespace Telerik.BlackDragon.Client.Modules.WebBrowser
{
    /// <summary>
    /// Exposes a CefGlue request that is about to load through the UI-level event arguments, so
    /// subscribers can add headers to it.
    /// </summary>
    public class WebBrowserBeforeResourceLoadingEventArgs : UI.BeforeResourceLoadingEventArgs
    {
        private readonly Welmelin.CefGlue.WPF.BeforeResourceLoadEventArgs args;

        public WebBrowserBeforeResourceLoadingEventArgs(Welmelin.CefGlue.WPF.BeforeResourceLoadEventArgs args)
        {
            this.args = args;
        }

        public override void AddHeader(string headerName, string value)
        {
            this.args.AddHeader(headerName, value);
        }
    }
}
