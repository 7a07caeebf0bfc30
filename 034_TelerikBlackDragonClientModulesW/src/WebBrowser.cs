/*
 * Adapts a CefGlue-based WPF browser control to the UI.IWebBrowser interface, forwarding its
 * events and passing commands through to it. Both public constructors create the control and hand
 * it to Initialize, which subscribes one handler per control event; each handler converts the
 * control's arguments into UI argument types and raises the matching public event. Load start,
 * load end and creation are raised through TaskFactories.SynchronizationContextFactory, while
 * dialog, credential and resource events are raised synchronously so handler results can be copied
 * back to the control. Dispose removes the same subscriptions, disposes the control and clears the
 * field.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Xilium.CefGlue;

namespace Telerik.BlackDragon.Client.Modules.WebBrowser
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506", Justification = "The rules is not valid with settings.")]
    internal class WebBrowser : UI.IWebBrowser, IDisposable
    {
        /// <summary>
        /// The wrapped control, assigned only in Initialize and set to null by Dispose; every event
        /// and command goes through it.
        /// </summary>
        private Welmelin.CefGlue.WPF.WelmelinWpfCefBrowser webView;

        #region UI.IWebBrowser events

        public event EventHandler<EventArgs<UI.IWebBrowser>> DevToolsShown;
        public event EventHandler<UI.RequestResourceEventArgs> RequestResource;
        public event EventHandler<UI.LoadEventArgs> LoadStarted;
        public event EventHandler<UI.LoadEventArgs> LoadCompleted;
        public event EventHandler<UI.ConsoleMessageEventArgs> ConsoleMessage;
        public event EventHandler<UI.RequestAuthCredentialsEventArgs> RequestAuthCredentials;
        public event EventHandler<UI.JSDialogEventArgs> JSAlert;
        public event EventHandler<UI.JSDialogEventArgs> JSConfirm;
        public event EventHandler<UI.JSDialogEventArgs> JSPrompt;
        public event EventHandler Initialized;
        public event EventHandler<UI.BeforeResourceLoadingEventArgs> BeforeResourceLoading;

        #endregion

        #region UI.IWebBrowser properties

        /// <summary>
        /// Returns the control itself, typed as object, so a host can embed it without referencing
        /// the control's assembly.
        /// </summary>
        public object Element
        {
            get { return this.webView; }
        }

        public bool IsInitialized
        {
            get { return this.webView.IsBrowserInitialized; }
        }

        /// <summary>
        /// Zoom is fixed at 1; reading returns 1 and assigning any value throws
        /// NotImplementedException.
        /// </summary>
        public double ScaleFactor
        {
            get { return 1; }
            set { throw new NotImplementedException("Xilium doesn't support zooming."); }
        }

        #endregion

        #region Constructors
        
        /// <summary>
        /// Uses Utilities.DefaultBrowserSettings when no settings are supplied.
        /// </summary>
        internal WebBrowser(string address) : this(address, Utilities.DefaultBrowserSettings) { }

        internal WebBrowser(string address, CefBrowserSettings settings)
        {
            var webView = new Welmelin.CefGlue.WPF.WelmelinWpfCefBrowser(address, settings);
            this.Initialize(webView);
        }

        /// <summary>
        /// Wraps an already-created control; OnDevToolsShown uses this to expose the dev tools view
        /// as its own IWebBrowser.
        /// </summary>
        private WebBrowser(Welmelin.CefGlue.WPF.WelmelinWpfCefBrowser webView)
        {
            this.Initialize(webView);
        }

        /// <summary>
        /// Subscribes ten handlers; Dispose detaches exactly this set, so any handler added here
        /// needs a matching removal there or the control keeps this instance alive.
        /// </summary>
        private void Initialize(Welmelin.CefGlue.WPF.WelmelinWpfCefBrowser webView)
        {
            this.webView = webView;
            this.webView.RequestResource += this.OnRequestResource;
            this.webView.LoadStart += this.OnLoadStart;
            this.webView.LoadEnd += this.OnLoadEnd;
            this.webView.ConsoleMessage += this.OnConsoleMessage;
            this.webView.RequestAuthCredentials += this.OnRequestAuthCredentials;
            this.webView.Created += this.OnCreated;
            this.webView.BeforeResourceLoad += this.OnBeforeResourceLoading;
            this.webView.JSAlert += this.OnJsAlert;
            this.webView.JSConfirm += this.OnJsConfirm;
            this.webView.JSPrompt += this.OnJsPrompt;
        }

        #endregion
        
        #region methods to raise events

        /// <summary>
        /// The new wrapper runs Initialize on the dev tools view, so listeners receive a fully
        /// wired IWebBrowser with its own events.
        /// </summary>
        private void OnDevToolsShown(Welmelin.CefGlue.WPF.WelmelinWpfCefBrowser view)
        {
            var webBrowser = new WebBrowser(view);
            this.RaiseDevToolsShown(new EventArgs<UI.IWebBrowser>(webBrowser));
        }
        
        private void OnRequestResource(object sender, Welmelin.CefGlue.WPF.RequestResourceEventArgs requestResponse)
        {
            var eventArgs = new WebBrowserRequestResourceEventArgs(requestResponse);
            this.RaiseRequestResource(eventArgs);
        }

        /// <summary>
        /// The lambda reads e.Frame when the factory runs it, not when the control fires the event,
        /// so IsMain and Url come from the frame at that later moment.
        /// </summary>
        private void OnLoadStart(object sender, Xilium.CefGlue.WPF.LoadStartEventArgs e)
        {
            TaskFactories.SynchronizationContextFactory.StartNew(() => 
                this.RaiseLoadStart(new UI.LoadEventArgs(e.Frame.IsMain, e.Frame.Url))
            );
        }

        private void OnLoadEnd(object sender, Xilium.CefGlue.WPF.LoadEndEventArgs e)
        {
            TaskFactories.SynchronizationContextFactory.StartNew(() => 
                this.RaiseLoadCompleted(new UI.LoadEventArgs(e.Frame.IsMain, e.Frame.Url))
            );
        }

        private void OnConsoleMessage(object sender, Welmelin.CefGlue.WPF.ConsoleMessageEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Source) || !e.Source.StartsWith("chrome-devtools://devtools"))
            {
                var args = new UI.ConsoleMessageEventArgs(e.Message, e.Source, e.Line);
                this.RaiseConsoleMessage(args);
            }
        }

        /// <summary>
        /// Handlers fill the arguments synchronously; only after they return are IsSuccessful,
        /// Password and Username copied back to the control's arguments.
        /// </summary>
        private void OnRequestAuthCredentials(object sender, Welmelin.CefGlue.WPF.RequestAuthCredentialsEventArgs e)
        {
            var args = new UI.RequestAuthCredentialsEventArgs(e.Host, e.IsProxy, e.Realm);
            this.RaiseRequestAuthCredentials(args);
            e.IsSuccessful = args.IsSuccessful;
            e.Password = args.Password;
            e.Username = args.Username;
        }

        /// <summary>
        /// Alert, confirm and prompt share one pattern and differ only in which public event is
        /// raised.
        /// </summary>
        private void OnJsAlert(object sender, Welmelin.CefGlue.WPF.JSDialogEventArgs e)
        {
            var dialogArgs = new UI.JSDialogEventArgs(e.Message, e.DefaultValue);
            this.RaiseJsDialog(dialogArgs, this.JSAlert);
            this.OnDialog(e, dialogArgs);
        }

        private void OnJsConfirm(object sender, Welmelin.CefGlue.WPF.JSDialogEventArgs e)
        {
            var dialogArgs = new UI.JSDialogEventArgs(e.Message, e.DefaultValue);
            this.RaiseJsDialog(dialogArgs, this.JSConfirm);
            this.OnDialog(e, dialogArgs);
        }

        private void OnJsPrompt(object sender, Welmelin.CefGlue.WPF.JSDialogEventArgs e)
        {
            var dialogArgs = new UI.JSDialogEventArgs(e.Message, e.DefaultValue);
            this.RaiseJsDialog(dialogArgs, this.JSPrompt);
            this.OnDialog(e, dialogArgs);
        }

        /// <summary>
        /// Blocks until the task from WaitAllAsync(-1) finishes, with cancellation ignored, so
        /// results set by asynchronous handlers are present before Handled, Result (as UserInput)
        /// and ReturnValue are copied to the control; copying before the wait would send the
        /// control unfinished values.
        /// </summary>
        private void OnDialog(Welmelin.CefGlue.WPF.JSDialogEventArgs e, UI.JSDialogEventArgs localDialogArgs)
        {
            Common.Tasks.TaskHelpers.WaitIgnoreCanceledException(localDialogArgs.WaitAllAsync(-1));
            e.Handled = localDialogArgs.Handled;
            e.UserInput = localDialogArgs.Result;
            e.ReturnValue = localDialogArgs.ReturnValue;
        }

        /// <summary>
        /// Initialized is raised through the factory, not directly on the thread that reports
        /// creation.
        /// </summary>
        private void OnCreated(object sender, EventArgs e)
        {
            TaskFactories.SynchronizationContextFactory.StartNew(this.RaiseInitialized);
        }

        /// <summary>
        /// Unlike load events, this runs handlers synchronously on the control's calling thread,
        /// handing them a wrapper around the control's arguments.
        /// </summary>
        private void OnBeforeResourceLoading(object sender, Welmelin.CefGlue.WPF.BeforeResourceLoadEventArgs e)
        {
            var handler = this.BeforeResourceLoading;
            if (null != handler)
            {
                handler(this, new WebBrowserBeforeResourceLoadingEventArgs(e));
            }
        }

        /// <summary>
        /// Takes the event delegate as a parameter so the three dialog handlers share one null
        /// check; the delegate is read at the moment the caller passes it.
        /// </summary>
        private void RaiseJsDialog(UI.JSDialogEventArgs args, EventHandler<UI.JSDialogEventArgs> handler)
        {
            if (null != handler)
            {
                handler(this, args);
            }
        }

        private void RaiseRequestAuthCredentials(UI.RequestAuthCredentialsEventArgs args)
        {
            var handler = this.RequestAuthCredentials;
            if (null != handler)
            {
                handler(this, args);
            }
        }

        private void RaiseConsoleMessage(UI.ConsoleMessageEventArgs e)
        {
            var handler = this.ConsoleMessage;
            if (null != handler)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The only public raise method, so outside code can fire LoadStarted directly as well as
        /// through OnLoadStart.
        /// </summary>
        public void RaiseLoadStart(UI.LoadEventArgs eventArgs)
        {
            var handler = this.LoadStarted;
            if (null != handler)
            {
                handler(this, eventArgs);
            }
        }

        private void RaiseLoadCompleted(UI.LoadEventArgs eventArgs)
        {
            var handler = this.LoadCompleted;
            if (null != handler)
            {
                handler(this, eventArgs);
            }
        }

        private void RaiseRequestResource(UI.RequestResourceEventArgs eventArgs)
        {
            var handler = this.RequestResource;
            if (null != handler)
            {
                handler(this, eventArgs);
            }
        }

        private void RaiseDevToolsShown(EventArgs<UI.IWebBrowser> e)
        {
            var handler = this.DevToolsShown;
            if (null != handler)
            {
                handler(this, e);
            }
        }

        private void RaiseInitialized()
        {
            var handler = this.Initialized;
            if (null != handler)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Opens dev tools on the control and immediately raises DevToolsShown with a wrapper
        /// around the returned view.
        /// </summary>
        public void ShowDevTools()
        {
            var view = this.webView.ShowDevTools();
            this.OnDevToolsShown(view);
        }

        /// <summary>
        /// Checks for null, so calling this after Dispose does nothing.
        /// </summary>
        public void CloseDevTools()
        {
            if (this.webView != null)
            {
                this.webView.CloseDevTools();
            }
        }

        public void Reload()
        {
            this.webView.Reload();
        }

        public void RegisterJsObject(string name, object objectToBind)
        {
            this.webView.RegisterJsObject(name, objectToBind);
        }

        public void ExecuteScript(string script)
        {
            this.webView.ExecuteJavaScript(script, String.Empty, 0);
        }

        public void SimulateLeftButtonClick(int x, int y)
        {
            var point = new System.Windows.Point(x, y);
            this.webView.SimulateButtonClick(point, System.Windows.Input.MouseButton.Left);
        }

        /// <summary>
        /// Converts the control's callback into a task: the returned task completes when the
        /// callback delivers the bitmap, and stays pending until it does.
        /// </summary>
        public System.Threading.Tasks.Task<Bitmap> TakeScreenshot(int width, int height)
        {
            var screenshotTcs = new System.Threading.Tasks.TaskCompletionSource<Bitmap>();
            this.webView.TakeScreenshot(width, height, screenshot => screenshotTcs.SetResult(screenshot));

            return screenshotTcs.Task;
        }

        /// <summary>
        /// Builds the cursor from the embedded TouchCursor bytes; the stream is disposed right
        /// after the Cursor is constructed, and cursor changes are disabled only after it is
        /// assigned.
        /// </summary>
        public void EnableTouchCursor()
        {
            using(var normal = new System.IO.MemoryStream(Properties.Resources.TouchCursor))
            {
                this.webView.Cursor = new System.Windows.Input.Cursor(normal);
            }
            this.webView.IsMouseCursorChangeDisabled = true;
        }

        #endregion

        #region Disposal

        /// <summary>
        /// Handlers are detached before the control is disposed, then the field is nulled, so
        /// afterwards only CloseDevTools tolerates the missing control.
        /// </summary>
        public void Dispose()
        {
            this.webView.RequestResource -= this.OnRequestResource;
            this.webView.LoadStart -= this.OnLoadStart;
            this.webView.LoadEnd -= this.OnLoadEnd;
            this.webView.ConsoleMessage -= this.OnConsoleMessage;
            this.webView.RequestAuthCredentials -= this.OnRequestAuthCredentials;
            this.webView.Created -= this.OnCreated;
            this.webView.BeforeResourceLoad -= this.OnBeforeResourceLoading;
            this.webView.JSAlert -= this.OnJsAlert;
            this.webView.JSConfirm -= this.OnJsConfirm;
            this.webView.JSPrompt -= this.OnJsPrompt;

            this.webView.Dispose();
            this.webView = null;
        }

        #endregion
    }
}
