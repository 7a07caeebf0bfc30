// Stand-in for Xilium.CefGlue.WPF.WpfCefBrowser, the WPF control that shows a windowless Chromium (CEF) browser. It
// creates the browser once it is loaded, passes mouse input to the browser host and copies painted buffers into its
// bitmap; with no engine behind it nothing is painted.
namespace Xilium.CefGlue.WPF
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using NLog;

    public class WpfCefBrowser : ContentControl, IDisposable
    {
        protected readonly Logger _logger = LogManager.GetCurrentClassLogger();
        protected readonly Dispatcher _mainUiDispatcher;
        protected readonly DispatcherTimer _tooltipTimer;
        protected readonly ToolTip _tooltip;
        protected readonly Popup _popup;

        protected bool _created;
        protected CefBrowser _browser;
        protected CefBrowserHost _browserHost;
        protected WpfCefClient _cefClient;
        protected WriteableBitmap _browserPageBitmap;
        protected int _browserWidth;
        protected int _browserHeight;
        protected bool _browserSizeChanged;

        private readonly Image browserPageImage = new Image();

        /// <summary>
        /// Nothing in this stub raises LoadStart or LoadEnd; in the library they are raised as a
        /// frame starts and finishes loading.
        /// </summary>
        public event EventHandler<LoadStartEventArgs> LoadStart;
        public event EventHandler<LoadEndEventArgs> LoadEnd;

        public WpfCefBrowser()
        {
            this._mainUiDispatcher = Dispatcher.CurrentDispatcher;
            this._tooltip = new ToolTip { StaysOpen = true, Visibility = Visibility.Collapsed };
            this._tooltipTimer = new DispatcherTimer(DispatcherPriority.Render) { Interval = TimeSpan.FromSeconds(0.5) };
            this._popup = new Popup();
            this.ToolTip = this._tooltip;
            this.Content = this.browserPageImage;
            this.Focusable = true;

            this.Loaded += (sender, args) =>
            {
                if (!this._created)
                {
                    this.CreateBrowser();
                }
            };

            this.AttachEventHandlers(this);
        }

        public string StartUrl { get; set; }

        public virtual void HandleAfterCreated(CefBrowser browser)
        {
            this._browser = browser;
            this._browserHost = browser.GetHost();
        }

        public virtual bool OnTooltip(string text)
        {
            this.UpdateTooltip(text);
            return true;
        }

        /// <summary>
        /// Copies a painted buffer into the page bitmap on the UI thread.
        /// </summary>
        public virtual void HandleViewPaint(CefBrowser browser, CefPaintElementType type, CefRectangle[] dirtyRects, IntPtr buffer, int width, int height)
        {
            this._mainUiDispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
            {
                if (this._browserPageBitmap == null || this._browserPageBitmap.PixelWidth != width || this._browserPageBitmap.PixelHeight != height)
                {
                    this._browserPageBitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr32, null);
                    this.browserPageImage.Source = this._browserPageBitmap;
                }

                this.DoRenderBrowser(this._browserPageBitmap, width, height, dirtyRects, buffer);
            }));
        }

        public void ExecuteJavaScript(string code, string url, int line)
        {
            if (this._browser != null)
            {
                this._browser.GetMainFrame().ExecuteJavaScript(code, url, line);
            }
        }

        public void Dispose()
        {
            if (this._browserHost != null)
            {
                this._browserHost.CloseBrowser(true);
                this._browserHost = null;
                this._browser = null;
            }
        }

        public static T FindParentOfType<T>(DependencyObject element) where T : DependencyObject
        {
            var parent = element == null ? null : VisualTreeHelper.GetParent(element);
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as T;
        }

        protected static CefEventFlags GetMouseModifiers()
        {
            var modifiers = CefEventFlags.None;
            if (Mouse.LeftButton == MouseButtonState.Pressed) modifiers |= CefEventFlags.LeftMouseButton;
            if (Mouse.MiddleButton == MouseButtonState.Pressed) modifiers |= CefEventFlags.MiddleMouseButton;
            if (Mouse.RightButton == MouseButtonState.Pressed) modifiers |= CefEventFlags.RightMouseButton;
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift)) modifiers |= CefEventFlags.ShiftDown;
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control)) modifiers |= CefEventFlags.ControlDown;
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Alt)) modifiers |= CefEventFlags.AltDown;
            return modifiers;
        }

        /// <summary>
        /// Sends mouse moves and presses over the popup to the browser host.
        /// </summary>
        protected virtual void AttachEventHandlers(WpfCefBrowser browser)
        {
            // The browser argument is ignored, and only moves and presses over the popup reach the
            // host. The library also hooks the control's own mouse, wheel, focus and keyboard
            // events, so button releases, wheel turns and keys are never sent here.
            this._popup.MouseMove += (sender, arg) =>
            {
                if (this._browserHost != null)
                {
                    var xy = arg.GetPosition(this);
                    this._browserHost.SendMouseMoveEvent(new CefMouseEvent { X = (int)xy.X, Y = (int)xy.Y, Modifiers = GetMouseModifiers() }, false);
                }
            };

            this._popup.MouseDown += (sender, arg) =>
            {
                if (this._browserHost != null)
                {
                    var xy = arg.GetPosition(this);
                    var button = arg.ChangedButton == MouseButton.Left ? CefMouseButtonType.Left : arg.ChangedButton == MouseButton.Middle ? CefMouseButtonType.Middle : CefMouseButtonType.Right;
                    this._browserHost.SendMouseClickEvent(new CefMouseEvent { X = (int)xy.X, Y = (int)xy.Y, Modifiers = GetMouseModifiers() }, button, false, arg.ClickCount);
                }
            };
        }

        /// <summary>
        /// Creates a windowless browser inside the parent window, once the control is in one.
        /// </summary>
        protected virtual void CreateBrowser()
        {
            var parent = FindParentOfType<Window>(this);
            if (parent != null)
            {
                this._cefClient = new WpfCefClient(this);
                var windowInfo = CefWindowInfo.Create();
                windowInfo.SetAsWindowless(new WindowInteropHelper(parent).Handle, false);
                CefBrowserHost.CreateBrowser(windowInfo, this._cefClient, new CefBrowserSettings(), this.StartUrl ?? "about:blank");
                this._created = true;
            }
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            var size = base.ArrangeOverride(arrangeBounds);
            var newWidth = (int)arrangeBounds.Width;
            var newHeight = (int)arrangeBounds.Height;
            if (newWidth != this._browserWidth || newHeight != this._browserHeight)
            {
                this._browserSizeChanged = true;
                this._browserWidth = newWidth;
                this._browserHeight = newHeight;
                if (this._browserHost != null)
                {
                    this.OnArrangeOverrideWhenBrowserCreated(newWidth, newHeight);
                }
            }

            return size;
        }

        /// <summary>
        /// Called after the size changed while a browser exists; the engine would be told to repaint at the new size.
        /// </summary>
        protected virtual void OnArrangeOverrideWhenBrowserCreated(int newWidth, int newHeight)
        {
            this._browserHost.Invalidate(CefPaintElementType.View);
        }

        /// <summary>
        /// Shows or hides the tooltip at once, and _tooltipTimer is never started. The library
        /// instead opens the tooltip only when that timer ticks.
        /// </summary>
        protected virtual void UpdateTooltip(string text)
        {
            this._mainUiDispatcher.Invoke(DispatcherPriority.Render, new Action(() =>
            {
                this._tooltip.Content = text;
                this._tooltip.IsOpen = !string.IsNullOrEmpty(text);
                this._tooltip.Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
            }));
        }

        /// <summary>
        /// Copies each dirty rectangle of a 32-bit BGRA buffer of width by height pixels into the bitmap.
        /// </summary>
        protected void DoRenderBrowser(WriteableBitmap bitmap, int width, int height, CefRectangle[] dirtyRects, IntPtr buffer)
        {
            var stride = width * 4;
            var bufferSize = stride * height;
            foreach (var rect in dirtyRects)
            {
                if (rect.Width > 0 && rect.Height > 0)
                {
                    var area = new Int32Rect(rect.X, rect.Y, rect.Width, rect.Height);
                    bitmap.WritePixels(area, buffer, bufferSize, stride, rect.X, rect.Y);
                }
            }
        }
    }
}
