namespace Welmelin.CefGlue.WPF.MessageRouter
{
    /// <summary>
    /// Names of the process messages that carry queries from the renderer and answers back; both sides must use the
    /// same config.
    /// </summary>
    public class WelmelinCefMessageRouterConfig
    {
        public WelmelinCefMessageRouterConfig()
        {
            this.QueryMessageName = "WelmelinMessageRouter.Query";
            this.ResponseMessageName = "WelmelinMessageRouter.Response";
        }

        public string QueryMessageName { get; set; }

        public string ResponseMessageName { get; set; }
    }
}
