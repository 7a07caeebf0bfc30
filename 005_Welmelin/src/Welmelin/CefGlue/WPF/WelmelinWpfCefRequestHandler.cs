using Xilium.CefGlue;

namespace Welmelin.CefGlue.WPF
{
    /// <summary>
    /// Lets the owner's listeners add headers to each request and answer authentication prompts.
    /// </summary>
    public class WelmelinWpfCefRequestHandler : CefRequestHandler
    {
        private readonly WelmelinWpfCefBrowser owner;

        public WelmelinWpfCefRequestHandler(WelmelinWpfCefBrowser owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// No request is cancelled here.
        /// </summary>
        protected override bool OnBeforeResourceLoad(CefBrowser browser, CefFrame frame, CefRequest request)
        {
            this.owner.OnBeforeResourceLoad(request);
            return false;
        }

        /// <summary>
        /// The credentials are sent only when a listener set IsSuccessful; otherwise CEF cancels the request.
        /// </summary>
        protected override bool GetAuthCredentials(CefBrowser browser, CefFrame frame, bool isProxy, string host, int port, string realm, string scheme, CefAuthCallback callback)
        {
            var args = new RequestAuthCredentialsEventArgs(host, isProxy, realm);
            this.owner.OnGetAuthCredentials(args);
            if (args.IsSuccessful)
            {
                callback.Continue(args.Username, args.Password);
            }

            return args.IsSuccessful;
        }
    }
}
