// Stand-in for the Xilium.CefGlue (Chromium/CEF) enumerations and plain structures that the code uses.
namespace Xilium.CefGlue
{
    using System;

    public enum CefThreadId { UI, DB, File, FileUserBlocking, ProcessLauncher, Cache, IO, Renderer }

    public enum CefProcessId { Browser, Renderer }

    public enum CefValueType { Invalid, Null, Bool, Int, Double, String, Binary, Dictionary, List }

    public enum CefState { Default, Enabled, Disabled }

    public enum CefLogSeverity { Default, Verbose, Info, Warning, Error, ErrorReport, Disable = 99 }

    public enum CefMouseButtonType { Left, Middle, Right }

    public enum CefPaintElementType { View, Popup }

    public enum CefJSDialogType { Alert, Confirm, Prompt }

    public enum CefWindowOpenDisposition { Unknown, SuppressOpen, CurrentTab, SingletonTab, NewForegroundTab, NewBackgroundTab, NewPopup, NewWindow, SaveToDisk, OffTheRecord, IgnoreAction }

    [Flags]
    public enum CefV8PropertyAttribute { None = 0, ReadOnly = 1, DontEnum = 2, DontDelete = 4 }

    [Flags]
    public enum CefEventFlags
    {
        None = 0,
        CapsLockOn = 1 << 0,
        ShiftDown = 1 << 1,
        ControlDown = 1 << 2,
        AltDown = 1 << 3,
        LeftMouseButton = 1 << 4,
        MiddleMouseButton = 1 << 5,
        /// <summary>
        /// The flags stop here in this stub; CEF defines more above this bit, such as the command
        /// key and num lock.
        /// </summary>
        RightMouseButton = 1 << 6,
    }

    public struct CefMouseEvent
    {
        public int X { get; set; }
        public int Y { get; set; }
        public CefEventFlags Modifiers { get; set; }
    }

    public struct CefRectangle
    {
        public CefRectangle(int x, int y, int width, int height)
            : this()
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }

        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public struct CefPoint
    {
        public CefPoint(int x, int y)
            : this()
        {
            this.X = x;
            this.Y = y;
        }

        public int X { get; set; }
        public int Y { get; set; }
    }
}
