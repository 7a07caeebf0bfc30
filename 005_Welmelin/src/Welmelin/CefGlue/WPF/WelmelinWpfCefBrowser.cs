/*
 * Hosts an off-screen CEF browser in a WPF control and adds screenshots, zoom, tooltips, dev tools
 * and event bridges to the base control. The CEF client side calls the internal On and Try
 * methods, which raise public events and return the handlers' answers. A screenshot is a sequence
 * of steps: TakeScreenshot rescales and resizes the view, HandleViewPaint waits for a full-size
 * paint followed by a quiet period, DrawScreenshot renders it on the UI dispatcher, and
 * OnScreenshotReady delivers the bitmap and restores the view. The isWritingScreenshot and
 * screenshotInfo fields tie those steps together and switch the paint path.
 */
using System;
using System.Drawing;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Welmelin.CefGlue.WPF.JavaScriptIntegration;
using Welmelin.CefGlue.WPF.MessageRouter;
using Microsoft.Win32.SafeHandles;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Point = System.Windows.Point;
using Size = System.Windows.Size;
using Xilium.CefGlue;
using Xilium.CefGlue.WPF;

namespace Welmelin.CefGlue.WPF
{
    public class WelmelinWpfCefBrowser : WpfCefBrowser
    {
        private const int ScreenshotCaptureDelay = 1000; // in ms

        /// <summary>
        /// Holds objects registered through RegisterJsObject; CreateClient hands this same instance
        /// to each new BindingHandler.
        /// </summary>
        internal BrowserCore BrowserCore;
        /// <summary>
        /// Replaced on every CreateClient call and passed to the client together with this control.
        /// </summary>
        internal BindingHandler BindingHandler;

        protected CefBrowserSettings cefBrowserSettings;
        /// <summary>
        /// True from the start of a screenshot until its bitmap is delivered. While it is set,
        /// TakeScreenshot ignores new requests and paints take the capture path instead of reaching
        /// the view.
        /// </summary>
        private bool isWritingScreenshot;
        /// <summary>
        /// Requested size and callback, plus the size and scale to restore afterwards; cleared once
        /// the screenshot is delivered.
        /// </summary>
        private ScreenshotInfo screenshotInfo;
        /// <summary>
        /// Zoom level kept while no browser exists, and reported by GetZoomLevelAsync until then.
        /// It starts at 0, which maps to a scale factor of 1.
        /// </summary>
        private double initialZoomLevel;
        private WelmelinCefMessageRouterBrowserSide browserMessageRouter;
        private string tooltipText;
        /// <summary>
        /// One-shot capture timer, replaced on each full-size paint during a screenshot.
        /// </summary>
        private Timer screenshotsTimer;
        public event EventHandler<ConsoleMessageEventArgs> ConsoleMessage;
        public event EventHandler<RequestAuthCredentialsEventArgs> RequestAuthCredentials;
        public event EventHandler<BeforeResourceLoadEventArgs> BeforeResourceLoad;
        public event EventHandler Created;

        /// <summary>
        /// Created on first read and reused afterwards; RegisterMessageRouter reads it, so the
        /// router is normally created there.
        /// </summary>
        public WelmelinCefMessageRouterBrowserSide BrowserMessageRouter
        {
            get
            {
                if (this.browserMessageRouter != null)
                {
                    return this.browserMessageRouter;
                }
                return this.browserMessageRouter = new WelmelinCefMessageRouterBrowserSide(new WelmelinCefMessageRouterConfig());
            }
        }

        /// <summary>
        /// The enter and leave handlers capture the mouse to this control while the pointer is over
        /// the popup, so mouse input goes to the control rather than the popup.
        /// </summary>
        protected override void AttachEventHandlers(WpfCefBrowser browser)
        {
            this._popup.MouseEnter += (sender, arg) =>
            {
                this.Focus();
                Mouse.Capture(this);
            };

            this._popup.MouseLeave += (sender, arg) =>
            {
                Mouse.Capture(null);
            };

            base.AttachEventHandlers(browser);

            // Forwards only button releases to CEF, using a position relative to this control and
            // the WPF click count; X buttons are ignored.
            this._popup.MouseUp += (sender, arg) =>
            {
                try
                {
                    if (this._browserHost != null)
                    {
                        Point xy = arg.GetPosition(this);
                        var mouseEvent = new CefMouseEvent { X = (int)xy.X, Y = (int)xy.Y };
                        mouseEvent.Modifiers = GetMouseModifiers();
                        if (arg.ChangedButton == MouseButton.Left)
                        {
                            // The true argument marks the event as a release, not a press.
                            this._browserHost.SendMouseClickEvent(mouseEvent, CefMouseButtonType.Left, true, arg.ClickCount);
                        }
                        else if (arg.ChangedButton == MouseButton.Middle)
                        {
                            this._browserHost.SendMouseClickEvent(mouseEvent, CefMouseButtonType.Middle, true, arg.ClickCount);
                        }
                        else if (arg.ChangedButton == MouseButton.Right)
                        {
                            this._browserHost.SendMouseClickEvent(mouseEvent, CefMouseButtonType.Right, true, arg.ClickCount);
                        }
                    }
                }
                catch (Exception e)
                {
                    // The error is logged and not rethrown, so a failed forward does not escape
                    // the WPF event handler.
                    this._logger.ErrorException("WpfCefBrowser: Caught exception in MouseUp()", e);
                }
            };
        }

        /// <summary>
        /// True once the base control holds a CEF browser; before that, the zoom methods work on
        /// initialZoomLevel.
        /// </summary>
        public bool IsBrowserInitialized
        {
            get { return this._browser != null; }
        }

        /// <summary>
        /// Both accessors go straight to the browser host, which must already exist. The setter
        /// calls CEF only when the value actually changes.
        /// </summary>
        public bool IsMouseCursorChangeDisabled
        {
            get { return this._browserHost.IsMouseCursorChangeDisabled; }
            set
            {
                if (this._browserHost.IsMouseCursorChangeDisabled != value)
                {
                    this._browserHost.SetMouseCursorChangeDisabled(value);
                }
            }
        }

        /// <summary>
        /// Starts on about:blank with default settings.
        /// </summary>
        public WelmelinWpfCefBrowser()
            : this("about:blank", new CefBrowserSettings())
        {
        }

        /// <summary>
        /// StartUrl is read later by CreateBrowser, where a null or empty value becomes
        /// about:blank. The message router handler is registered on the CEF UI thread, which can be
        /// after this constructor returns.
        /// </summary>
        public WelmelinWpfCefBrowser(string startUrl, CefBrowserSettings browserSettings)
        {
            // Registers the local scheme handler factory for every browser created, including dev
            // tools browsers; each replaces the last, and each routes a request to the control of
            // the browser that made it.
            CefRuntime.RegisterSchemeHandlerFactory(Constants.LocalSchemeName, string.Empty, new WelmelinWpfAppSchemeHandlerFactory(this));
            this.StartUrl = startUrl;
            this.cefBrowserSettings = browserSettings;
            this.BrowserCore = new BrowserCore();

            // UpdateTooltip ignores its argument and reads tooltipText, so passing null here still
            // shows the pending text.
            this._tooltipTimer.Tick += (sender, args) => this.UpdateTooltip(null);

            RegisterMessageRouter();
        }

        /// <summary>
        /// Wraps the delegate in an ActionTask so it runs once on the given CEF thread; the call
        /// returns without waiting for it.
        /// </summary>
        public static void PostTask(CefThreadId threadId, Action action)
        {
            CefRuntime.PostTask(threadId, new ActionTask(action));
        }

        /// <summary>
        /// Raises Created only after the base handling of the new browser has finished.
        /// </summary>
        public override void HandleAfterCreated(CefBrowser browser)
        {
            base.HandleAfterCreated(browser);
            RaiseCreated();
        }

        /// <summary>
        /// The text is stored first because the deferred tooltip reads the field. Empty text hides
        /// the tooltip at once; any other text is shown when the tooltip timer ticks. Returning
        /// true reports the tooltip as handled here.
        /// </summary>
        public override bool OnTooltip(string text)
        {
            this.tooltipText = text;
            if (string.IsNullOrEmpty(text))
            {
                this._tooltipTimer.Stop();
                this.UpdateTooltip(null);
            }
            else
            {
                this._tooltipTimer.Start();
            }

            return true;
        }

        /// <summary>
        /// Reloads and bypasses the cache, but does nothing while a load is in progress. A browser
        /// must already exist.
        /// </summary>
        public void Reload()
        {
            if (!this._browser.IsLoading)
            {
                this._browser.ReloadIgnoreCache();
            }
        }

        /// <summary>
        /// Returns a new control that is not shown yet. It opens this browser's dev tools only
        /// after it is placed in a window and its CreateBrowser runs. It uses fresh default
        /// settings rather than this control's settings.
        /// </summary>
        public WelmelinWpfCefBrowser ShowDevTools()
        {
            var browserSettings = new CefBrowserSettings();
            var devToolsBrowser = new DevToolsBrowser(browserSettings, this._browser);

            return devToolsBrowser;
        }

        /// <summary>
        /// Closes dev tools through this browser's host, so the browser must exist.
        /// </summary>
        public void CloseDevTools()
        {
            this._browser.GetHost().CloseDevTools();
        }

        /// <summary>
        /// Left and Middle map directly; every other button, X buttons included, maps to Right.
        /// </summary>
        public void SimulateButtonClick(Point point, MouseButton mouseButton)
        {
            var buttonType = CefMouseButtonType.Left;
            if (mouseButton == MouseButton.Middle)
            {
                buttonType = CefMouseButtonType.Middle;
            }
            else if (mouseButton != MouseButton.Left)
            {
                buttonType = CefMouseButtonType.Right;
            }

            var browserHost = this._browser.GetHost();
            var mouseMoveEvent = new CefMouseEvent { X = (int)point.X, Y = (int)point.Y };

            // cef bug - if you simulate a click
            // where previous mouse position was the same
            // cef browser won't focus on element :-(

            // so we always simulate mouse move event
            // with some additional snipe-button
            browserHost.SendMouseMoveEvent(new CefMouseEvent { X = (int)(point.X + Math.E), Y = (int)(point.Y + Math.E) }, false);
            // The first move is offset by e and truncated, which adds 2 pixels: a click at (100,
            // 100) first moves to (102, 102). This move then returns to the click point.
            browserHost.SendMouseMoveEvent(mouseMoveEvent, false);
            // A press and then a release, each with a click count of 1; false marks the press and
            // true the release.
            browserHost.SendMouseClickEvent(mouseMoveEvent, buttonType, false, 1);
            browserHost.SendMouseClickEvent(mouseMoveEvent, buttonType, true, 1);
        }

        /// <summary>
        /// Sends each paint either to screenshot capture or to the normal view, depending on
        /// isWritingScreenshot. While a screenshot is pending, nothing is drawn to the view.
        /// </summary>
        public override void HandleViewPaint(CefBrowser browser, CefPaintElementType type, CefRectangle[] dirtyRects, IntPtr buffer, int width, int height)
        {
            if (isWritingScreenshot)
            {
                // While a screenshot is pending, paints at any other size are dropped.
                if (this._browserHeight == height && this._browserWidth == width)
                {
                    // Final size for writing screenshot - we need a way to see, if the site is fully loaded and we can take a
                    // screenshot. CEF does not offer any callback for this as far as I know, so try to catch it with a timer
                    // that is on the safe side and takes a bit longer than the longest page we saw during testing
                    if (this.screenshotsTimer != null)
                    {
                        // Each new full-size paint cancels the previous wait, so the capture uses
                        // the last paint after 1000 ms with no further full-size paint.
                        this.screenshotsTimer.Stop();
                        this.screenshotsTimer.Dispose();
                    }

                    this.screenshotsTimer = new Timer(WelmelinWpfCefBrowser.ScreenshotCaptureDelay) { AutoReset = false };
                    // The closure keeps a copy of the pixels from this paint; it is read only when
                    // the timer fires.
                    var pixels = new byte[width * height * 4];
                    Marshal.Copy(buffer, pixels, 0, pixels.Length);
                    this.screenshotsTimer.Elapsed += (s, e) =>
                    {
                        // The timer fires on a thread-pool thread. The pixels move into unmanaged
                        // memory, which DrawScreenshot takes over and frees.
                        IntPtr pixelCopy = Marshal.AllocHGlobal(pixels.Length);
                        Marshal.Copy(pixels, 0, pixelCopy, pixels.Length);
                        this.DrawScreenshot(width, height, pixelCopy);
                    };
                    this.screenshotsTimer.Start();
                }
            }
            else
            {
                // && binds tighter than ||, so the base paint runs when the size matches or when a
                // size change is flagged.
                if (this._browserHeight == height && this._browserWidth == width || this._browserSizeChanged)
                {
                    // Tested with resize of browser window: don't paint if size doesn't match because it's really ugly,
                    // but paint if _browserSizeChanged because otherwise the old content is drawn until the new size is rendered
                    // which is several seconds long, so better be ugly than slow...
                    base.HandleViewPaint(browser, type, dirtyRects, buffer, width, height);
                }
            }
        }

        /// <summary>
        /// The call is ignored, and the callback never runs, before the browser is created or while
        /// another screenshot is running. The continuation uses the caller's synchronization
        /// context, so this must be called from a thread that has one, such as the WPF UI thread.
        /// </summary>
        public void TakeScreenshot(int width, int height, Action<Bitmap> callback)
        {
            // the screenshot is handled in the HandleViewPaint() method when it is finished.
            // There first should be a resize for this so that the browser draws the stuff in the needed/full size
            if (_created && !this.isWritingScreenshot)
            {
                GetScaleFactorAsync().ContinueWith(scaleFactorTask =>
                {
                    // The current size and scale are recorded before anything changes, so
                    // OnScreenshotReady can restore them.
                    this.screenshotInfo = new ScreenshotInfo(width, height, callback, this._browserWidth, this._browserHeight, scaleFactorTask.Result);
                    this.isWritingScreenshot = true;
                    this.SetScaleFactor(this.screenshotInfo.ScreenshotScaleFactor);
                    // isWritingScreenshot is already set, so paints caused by this arrange take
                    // the capture path.
                    this.ArrangeOverride(new Size(this.screenshotInfo.ScreenshotWidth, this.screenshotInfo.ScreenshotHeight));
                }, TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        /// <summary>
        /// Reads the zoom on the CEF UI thread and completes the task there. Before the browser
        /// exists it returns initialZoomLevel.
        /// </summary>
        public Task<double> GetZoomLevelAsync()
        {
            var completionSource = new TaskCompletionSource<double>();

            PostTask(CefThreadId.UI, () =>
            {
                var zoomLevel = this.IsBrowserInitialized ? this._browserHost.GetZoomLevel() : this.initialZoomLevel;
                completionSource.SetResult(zoomLevel);
            });

            return completionSource.Task;
        }

        /// <summary>
        /// Applies the level to a live browser at once; otherwise it only stores the level that
        /// GetZoomLevelAsync reports.
        /// </summary>
        public void SetZoomLevel(double zoomLevel)
        {
            if (this.IsBrowserInitialized)
            {
                this._browserHost.SetZoomLevel(zoomLevel);
                return;
            }

            this.initialZoomLevel = zoomLevel;
        }

        /// <summary>
        /// Scale is 1.2 raised to the zoom level: level 0 gives 1.0, level 1 gives 1.2 and level -1
        /// about 0.833.
        /// </summary>
        public Task<double> GetScaleFactorAsync()
        {
            var completionSource = new TaskCompletionSource<double>();
            GetZoomLevelAsync().ContinueWith(task =>
            {
                completionSource.SetResult(Math.Pow(1.2, task.Result));
            });

            return completionSource.Task;
        }

        /// <summary>
        /// Inverse of GetScaleFactorAsync: a scale of 1.44 gives level 2 and a scale of 1.0 gives
        /// 0. A scale of 0 gives negative infinity, and a negative scale gives NaN.
        /// </summary>
        public void SetScaleFactor(double scaleFactor)
        {
            double zoomlevel = Math.Log(scaleFactor, 1.2);
            this.SetZoomLevel(zoomlevel);
        }

        /// <summary>
        /// Handlers get a wrapper around this same request object, so headers they add change that
        /// request.
        /// </summary>
        internal void OnBeforeResourceLoad(CefRequest request)
        {
            EventHandler<BeforeResourceLoadEventArgs> handler = this.BeforeResourceLoad;
            if (handler != null)
            {
                handler(this, new BeforeResourceLoadEventArgs(request));
            }
        }

        /// <summary>
        /// Adapts an Action to CefTask so PostTask can queue it on a CEF thread.
        /// </summary>
        internal sealed class ActionTask : CefTask
        {
            // storing action on class instance could lead to memory leaks
            // but not sure if this  is the case.
            public Action _action;

            public ActionTask(Action action)
            {
                this._action = action;
            }

            /// <summary>
            /// The reference is cleared after the action runs, so the task no longer holds the
            /// delegate. If the action throws, the clearing is skipped.
            /// </summary>
            protected override void Execute()
            {
                _action();
                _action = null;
            }
        }

        /// <summary>
        /// The caller's args object is passed through, so the caller can see a Handled value that a
        /// handler sets.
        /// </summary>
        internal void OnConsoleMessage(ConsoleMessageEventArgs e)
        {
            EventHandler<ConsoleMessageEventArgs> handler = this.ConsoleMessage;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// The caller keeps the args object, so credentials and IsSuccessful set by handlers are
        /// visible to it after this returns.
        /// </summary>
        internal void OnGetAuthCredentials(RequestAuthCredentialsEventArgs e)
        {
            EventHandler<RequestAuthCredentialsEventArgs> handler = this.RequestAuthCredentials;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Builds the client first, then creates a windowless browser parented to the handle of the
        /// enclosing Window. Without a parent Window nothing is created and _created is not set.
        /// </summary>
        protected override void CreateBrowser()
        {
            this.CreateClient();
            Window parent = FindParentOfType<Window>(this);
            if (parent != null)
            {
                IntPtr hwnd = new WindowInteropHelper(parent).Handle;
                CefWindowInfo wInfo = CefWindowInfo.Create();
                wInfo.SetAsWindowless(hwnd, false);

                // CEF creates the browser asynchronously; the instance arrives later through
                // HandleAfterCreated.
                CefBrowserHost.CreateBrowser(wInfo, this._cefClient, this.cefBrowserSettings, !string.IsNullOrEmpty(this.StartUrl) ? this.StartUrl : "about:blank");

                this._created = true;
            }
        }

        /// <summary>
        /// mustResize is true when an existing page bitmap differs from the new size, for example a
        /// 1024 x 768 bitmap arranged to 800 x 600. With no bitmap it is false.
        /// </summary>
        protected override void OnArrangeOverrideWhenBrowserCreated(int newWidth, int newHeight)
        {
            base.OnArrangeOverrideWhenBrowserCreated(newWidth, newHeight);
            if (this._browserHost != null)
            {
                bool mustResize = _browserPageBitmap != null && (_browserPageBitmap.Width != newWidth || _browserPageBitmap.Height != newHeight);

                // Calling this here and setting isWritingScreenshot false only in paint handler results in some weird race condition,
                // the invalidate occurs AFTER the paint, which leads to the effect, that the ui does not reflect the zoom factor
                if (!mustResize && isWritingScreenshot)
                {
                    // make sure Paintelements are getting invalidated so we can render to Bitmap
                    this._browserHost.Invalidate(CefPaintElementType.View);
                }
            }
        }

        /// <summary>
        /// Shows or hides the tooltip according to tooltipText, synchronously on the UI dispatcher,
        /// then stops the timer so each timer start shows the tooltip once. The text argument is
        /// not used.
        /// </summary>
        protected override void UpdateTooltip(string text)
        {
            this._mainUiDispatcher.Invoke(DispatcherPriority.Render,
                       new Action(() =>
                       {
                           if (string.IsNullOrEmpty(this.tooltipText))
                           {
                               this._tooltip.IsOpen = false;
                           }
                           else
                           {
                               this._tooltip.Placement = PlacementMode.Mouse;
                               this._tooltip.Content = this.tooltipText;
                               this._tooltip.IsOpen = true;
                               this._tooltip.Visibility = Visibility.Visible;
                           }
                       }));
            this._tooltipTimer.Stop();
        }

        /// <summary>
        /// Builds a new binding handler and client on each call; both CreateBrowser overrides call
        /// it before creating a browser.
        /// </summary>
        protected void CreateClient()
        {
            this.BindingHandler = new BindingHandler(this.BrowserCore);
            this._cefClient = new WelmelinWpfCefClient(this, this.BindingHandler);
        }

        /// <summary>
        /// Queues the rendering on the UI dispatcher and does not wait for it. This method owns
        /// buffer, and the finally block frees it whether rendering succeeds or throws.
        /// </summary>
        private void DrawScreenshot(int width, int height, IntPtr buffer)
        {
            this._mainUiDispatcher.BeginInvoke(DispatcherPriority.Render,
                       new Action(() =>
                       {
                           try
                           {
                               // Cleared so that later normal paints are drawn only when their
                               // size matches.
                               this._browserSizeChanged = false;

                               WriteableBitmap writableBitmap = new WriteableBitmap(width, height, 96, 96, System.Windows.Media.PixelFormats.Bgr32, null);
                               // The whole frame is passed as one dirty rectangle, so every pixel
                               // is written.
                               this.DoRenderBrowser(writableBitmap, width, height, new CefRectangle[] { new CefRectangle(0, 0, width, height) }, buffer);
                               this.OnScreenshotReady(writableBitmap);
                           }
                           catch (Exception e)
                           {
                               this._logger.ErrorException("WelmelinWpfCefBrowser: Caught exception in HandleViewPaint()", e);
                           }
                           finally
                           {
                               Marshal.FreeHGlobal(buffer);
                           }
                       }));
        }

        private void OnScreenshotReady(WriteableBitmap writableBitmap)
        {
            // The Bitmap wraps the WriteableBitmap's back buffer without copying the pixels, as
            // 32-bit RGB with the same stride.
            var bitmap = new Bitmap((int)writableBitmap.Width, (int)writableBitmap.Height, writableBitmap.BackBufferStride, PixelFormat.Format32bppRgb, writableBitmap.BackBuffer);

            // The callback runs while the control is still in screenshot mode and at the
            // screenshot size, before any state is restored.
            this.screenshotInfo.Callback(bitmap);
            this.isWritingScreenshot = false;
            this._browserPageBitmap = null;
            // Restores the zoom and size recorded when the screenshot started.
            this.SetScaleFactor(screenshotInfo.OriginalScaleFactor);
            this.ArrangeOverride(new Size(this.screenshotInfo.OriginalWidth, this.screenshotInfo.OriginalHeight));
            this.screenshotInfo = null;
        }

        /// <summary>
        /// When called from any other thread, this method re-posts itself to the CEF UI thread and
        /// returns. From the constructor, the handler can therefore be added after construction has
        /// finished.
        /// </summary>
        private void RegisterMessageRouter()
        {
            if (!CefRuntime.CurrentlyOn(CefThreadId.UI))
            {
                PostTask(CefThreadId.UI, this.RegisterMessageRouter);
                return;
            }

            this.BrowserMessageRouter.AddHandler(new WelmelinMessageRouterHandler(this), false);
        }

        private void RaiseCreated()
        {
            var handler = this.Created;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Stores the object in BrowserCore, the same instance that CreateClient gives the binding
        /// handler.
        /// </summary>
        public void RegisterJsObject(string name, object objectToBind)
        {
            this.BrowserCore.RegisterJsObject(name, objectToBind);
        }

        public event EventHandler<JSDialogEventArgs> JSAlert;
        public event EventHandler<JSDialogEventArgs> JSConfirm;
        public event EventHandler<JSDialogEventArgs> JSPrompt;

        /// <summary>
        /// With no subscriber, Handled stays false, which tells the caller the dialog was not
        /// handled here.
        /// </summary>
        internal bool OnAlert(string message)
        {
            var args = new JSDialogEventArgs(message);
            this.RaiseDialogEvent(args, this.JSAlert);
            return args.Handled;
        }

        /// <summary>
        /// ReturnValue stays false unless a handler sets it.
        /// </summary>
        internal bool OnConfirm(string message, out bool returnValue)
        {
            var args = new JSDialogEventArgs(message);
            this.RaiseDialogEvent(args, this.JSConfirm);
            returnValue = args.ReturnValue;
            return args.Handled;
        }

        /// <summary>
        /// defaultValue reaches handlers as DefaultValue; UserInput stays null unless a handler
        /// sets it.
        /// </summary>
        internal bool OnPrompt(string message, string defaultValue, out bool returnValue, out string userInput)
        {
            var args = new JSDialogEventArgs(message, defaultValue);
            this.RaiseDialogEvent(args, this.JSPrompt);
            returnValue = args.ReturnValue;
            userInput = args.UserInput;
            return args.Handled;
        }

        /// <summary>
        /// Shared raiser for the three dialog events; it does nothing when the event has no
        /// subscribers.
        /// </summary>
        private void RaiseDialogEvent(JSDialogEventArgs args, EventHandler<JSDialogEventArgs> handler)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }

        public event EventHandler<RequestResourceEventArgs> RequestResource;

        /// <summary>
        /// Always creates a response but fills it only when a handler called RespondWith. Otherwise
        /// it returns false and leaves the response as constructed, with its default status of 200.
        /// </summary>
        internal bool TryProcessRequest(string url, out HttpResponseMessage response)
        {
            response = new HttpResponseMessage();
            var args = new RequestResourceEventArgs(url);
            this.RaiseProcessRequest(args);
            if (args.CanProcess)
            {
                response.Content = new StreamContent(args.Stream);
                // MediaTypeHeaderValue throws on a null or malformed MIME type, so handlers must
                // pass a value such as text/html.
                response.Content.Headers.ContentType = new MediaTypeHeaderValue(args.MimeType);
                response.ReasonPhrase = args.StatusText;
                response.StatusCode = args.StatusCode;

                // Headers go into the response's own header collection, not the content headers,
                // and Add throws for names that belong to content, such as Content-Length.
                foreach (var header in args.Headers)
                {
                    response.Headers.Add(header.Key, header.Value);
                }
            }

            return args.CanProcess;
        }

        private void RaiseProcessRequest(RequestResourceEventArgs args)
        {
            var handler = this.RequestResource;
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }

    /// <summary>
    /// Hosts another browser's dev tools in a control of its own; ShowDevTools creates it.
    /// </summary>
    internal class DevToolsBrowser : WelmelinWpfCefBrowser
    {
        private readonly CefBrowser ownerBrowser;

        /// <summary>
        /// The empty start URL is never used, because CreateBrowser is overridden to open dev tools
        /// instead of navigating.
        /// </summary>
        public DevToolsBrowser(CefBrowserSettings browserSettings, CefBrowser ownerBrowser)
            : base(string.Empty, browserSettings)
        {
            this.ownerBrowser = ownerBrowser;
        }

        /// <summary>
        /// Follows the base CreateBrowser, but asks the owner's host to open dev tools in this
        /// windowless control, inspecting at point (0, 0).
        /// </summary>
        protected override void CreateBrowser()
        {
            this.CreateClient();
            var parent = FindParentOfType<Window>(this);
            if (parent != null)
            {
                var hwnd = new WindowInteropHelper(parent).Handle;
                var wInfo = CefWindowInfo.Create();
                wInfo.SetAsWindowless(hwnd, false);

                var host = ownerBrowser.GetHost();
                host.ShowDevTools(wInfo, this._cefClient, this.cefBrowserSettings, new CefPoint(0, 0));

                this._created = true;
            }
        }
    }
}
