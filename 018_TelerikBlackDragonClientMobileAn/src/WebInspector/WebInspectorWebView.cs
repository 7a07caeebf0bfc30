/*
 * Represents one page target reached through a devtools socket. It builds the address that a
 * devtools frontend should load and opens a debugging connection to the page. When the target
 * supplied a frontend URL, that URL is used with a remote, undocked query appended; otherwise a
 * fixed devtools address and query are used. OpenConnection opens the application's abstract
 * socket through adb and upgrades it to a WebSocket on the page's path.
 */
using Telerik.BlackDragon.Client.Mobile.MadBee;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Mobile.Android.WebInspector
{
    internal class WebInspectorWebView : WebViewBase
    {
        private const string RemoteFrontendQueryString = "&remoteFrontend=true&dockSide=undocked";
        private string title;

        public override string FrontendStartupAddress
        {
            get
            {
                var queryString = this.CanServeFrontendTools ? RemoteFrontendQueryString : QueryString;
                return string.Format("{0}{1}", LocationPrefix, queryString);
            }
        }
        public override string LocationPrefix
        {
            get
            {
                return this.CanServeFrontendTools ? this.FrontendUrl : DevToolsRequestAddress;
            }
        }

        public override string ResourcesRelativePath
        {
            get
            {
                return string.Empty;
            }
        }

        public override string AdditionalFilesRelativePath
        {
            get
            {
                return string.Empty;
            }
        }

        public override string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                // A change notification is raised only when the value actually differs, so a
                // refresh with the same title raises nothing.
                if (this.title != value)
                {
                    this.title = value;
                    this.RaisePropertyChanged("Title");
                }
            }
        }

        public override ProjectFramework Framework
        {
            get
            {
                return ProjectFramework.Cordova;
            }
        }

        protected bool CanServeFrontendTools
        {
            get
            {
                return !string.IsNullOrEmpty(this.FrontendUrl);
            }
        }

        internal WebInspectorWebView(string pageIdentifier, WebInspectorApplication application) : base(pageIdentifier, application)
        { }

        protected override IConnection OpenConnection(DebuggerType debuggerType)
        {
            // The application's Identifier is used as the abstract socket name, and the page is
            // addressed by path, for example "/devtools/page/abc". An exception from the upgrade
            // propagates to BeginDebuggingAsync, which returns it as a faulted task.
            var socket = AdbHelper.Instance.OpenAbstractSocket(this.application.Device.Device, this.application.Identifier);
            UpgradeWebSocket(socket, string.Format("/devtools/page/{0}", this.PageIdentifier));
            return new WebSocketConnection(socket);
        }
    }
}
