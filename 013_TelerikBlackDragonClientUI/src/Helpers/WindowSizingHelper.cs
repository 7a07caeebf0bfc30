/*
 * Hooks the native message loop of WPF windows to answer WM_GETMINMAXINFO, so a maximized window
 * fills the work area of its own monitor and respects its MinWidth and MinHeight. It also checks
 * whether stored bounds lie on any monitor. AddWindowSizeHook registers a window in two static
 * maps that WindowProc and OnWindowClosed share. The message handler reads the monitor's work
 * area, applies the window minimums, then trims the result when an auto-hidden taskbar shares that
 * monitor.
 */
namespace Telerik.BlackDragon.Client.UI.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Interop;
    using System.Linq;


    public class WindowSizingHelper
    {
        private const int WM_GETMINMAXINFO = 0x0024;
        private const int MonitorDefaultToNearest = 0x00000001;
        /// <summary>
        /// Both maps are filled together by AddWindowSizeHook and emptied together on close;
        /// windowByHandle lets the static hook find the window for an incoming handle.
        /// </summary>
        private static readonly IDictionary<Window, HwndSource> sourceByWindow = new Dictionary<Window, HwndSource>();
        private static readonly IDictionary<IntPtr, Window> windowByHandle = new Dictionary<IntPtr, Window>();
        private const int HeaderOffset = 20;

        /// <summary>
        /// Shrinks the rectangle inward by HeaderOffset and reports whether it overlaps any
        /// monitor; with no monitors it returns false. Example: top 100, left 100, width 800,
        /// height 600 gives top 120, left 120, bottom 660, right 860.
        /// </summary>
        public static bool IsInMonitorArea(int top, int left, int width, int height)
        {
            IList<MONITORINFO> availableMonitors = GetAvailableMonitors();
            RECT monitorAreaRect = new RECT();
            monitorAreaRect.top = top + WindowSizingHelper.HeaderOffset;
            monitorAreaRect.left = left + WindowSizingHelper.HeaderOffset;
            monitorAreaRect.bottom = top + height - WindowSizingHelper.HeaderOffset * 2;
            monitorAreaRect.right = left + width - WindowSizingHelper.HeaderOffset * 2;

            // Overlap is strict, so a rectangle that only touches a monitor edge does not count.
            return availableMonitors.Any(info => info.rcMonitor.IntersectsWith(monitorAreaRect));
        }

        /// <summary>
        /// Requires the window to already have a native handle, for example from SourceInitialized
        /// on, since HwndSource.FromHwnd needs a live handle.
        /// </summary>
        public static void AddWindowSizeHook(Window window)
        {
            IntPtr handle = new WindowInteropHelper(window).Handle;
            HwndSource source = HwndSource.FromHwnd(handle);
            source.AddHook(WindowProc);

            sourceByWindow[window] = source;
            windowByHandle[handle] = window;
            window.Closed += OnWindowClosed;
        }

        private static IList<MONITORINFO> GetAvailableMonitors()
        {
            List<MONITORINFO> availableMonitors = new List<MONITORINFO>();
            // The callback runs synchronously once per monitor and returns true to continue
            // enumeration, so the list is complete when EnumDisplayMonitors returns.
            EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero,
                delegate(IntPtr hMonitor, IntPtr hdcMonitor, IntPtr lprcMonitor, IntPtr dwData)
                {
                    MONITORINFO mi = new MONITORINFO();
                    mi.cbSize = Marshal.SizeOf(typeof(MONITORINFO));
                    GetMonitorInfo(hMonitor, mi);
                    availableMonitors.Add(mi);
                    return true;
                }, IntPtr.Zero);

            return availableMonitors;
        }

        private static void OnWindowClosed(object sender, EventArgs e)
        {
            var window = sender as Window;

            var source = sourceByWindow[window];
            source.RemoveHook(WindowProc);
            sourceByWindow.Remove(window);
            windowByHandle.Remove(source.Handle);
            window.Closed -= OnWindowClosed;
        }

        private static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_GETMINMAXINFO:
                    WmGetMinMaxInfo(hwnd, lParam);
                    // Marking the message handled stops default processing from replacing the
                    // values written back; other messages pass through untouched.
                    handled = true;
                    break;
            }

            return IntPtr.Zero;
        }

        private static void WmGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            // The MINMAXINFO is copied out of lParam, edited, and copied back at the end; without
            // the final StructureToPtr the changes would not reach Windows.
            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            // Adjust the maximised size and position to fit the work area of the correct monitor
            IntPtr monitor = MonitorFromWindow(hwnd, MonitorDefaultToNearest);

            if (monitor != IntPtr.Zero)
            {
                MONITORINFO monitorInfo = new MONITORINFO();
                GetMonitorInfo(monitor, monitorInfo);
                RECT rcWorkArea = monitorInfo.rcWork;
                RECT rcMonitorArea = monitorInfo.rcMonitor;
                // The maximized position is relative to the monitor origin, and the size equals
                // the work area. Example: a monitor from 1920,0 to 3840,1080 with a 40-pixel
                // bottom taskbar has a work area from 1920,0 to 3840,1040, giving position 0,0 and
                // size 1920 by 1040.
                mmi.ptMaxPosition.x = Math.Abs(rcWorkArea.left - rcMonitorArea.left);
                mmi.ptMaxPosition.y = Math.Abs(rcWorkArea.top - rcMonitorArea.top);
                mmi.ptMaxSize.x = Math.Abs(rcWorkArea.right - rcWorkArea.left);
                mmi.ptMaxSize.y = Math.Abs(rcWorkArea.bottom - rcWorkArea.top);

                // The handle is always registered here, since only AddWindowSizeHook attaches this
                // hook; WPF sizes are cast to int, dropping fractions.
                Window window = windowByHandle[hwnd];
                mmi.ptMinTrackSize.x = (int)window.MinWidth;
                mmi.ptMinTrackSize.y = (int)window.MinHeight;

                mmi = AdjustWorkingAreaForAutoHide(monitor, mmi);
            }

            Marshal.StructureToPtr(mmi, lParam, true);
        }

        private static MINMAXINFO AdjustWorkingAreaForAutoHide(IntPtr monitorContainingApplication, MINMAXINFO mmi)
        {
            // Shell_TrayWnd is the Windows taskbar window class; only a taskbar on the
            // application's monitor can change the result.
            IntPtr hwnd = FindWindow("Shell_TrayWnd", null);
            IntPtr monitorWithTaskbarOnIt = MonitorFromWindow(hwnd, MonitorDefaultToNearest);
            if (!monitorContainingApplication.Equals(monitorWithTaskbarOnIt))
                return mmi;

            APPBARDATA abd = new APPBARDATA();
            abd.cbSize = Marshal.SizeOf(abd);
            abd.hWnd = hwnd;
            SHAppBarMessage((int)ABMsg.ABM_GETTASKBARPOS, ref abd);
            ABEdge uEdge = GetEdge(abd.rc);

            // Any nonzero state returned by ABM_GETSTATE leads to the recalculation; otherwise the
            // values stay as computed.
            bool autoHide = Convert.ToBoolean(SHAppBarMessage((int)ABMsg.ABM_GETSTATE, ref abd));
            if (!autoHide)
                return mmi;

            return RecalculateMinMaxInfo(uEdge, mmi);
        }

        /// <summary>
        /// Leaves a 2-pixel strip uncovered on the taskbar's edge. For the left and top edges the
        /// position also shifts inward; for the right and bottom edges only the size and maximum
        /// tracking size shrink.
        /// </summary>
        private static MINMAXINFO RecalculateMinMaxInfo(ABEdge uEdge, MINMAXINFO mmi)
        {
            switch (uEdge)
            {
                case ABEdge.ABE_LEFT:
                    mmi.ptMaxPosition.x += 2;
                    mmi.ptMaxTrackSize.x -= 2;
                    mmi.ptMaxSize.x -= 2;
                    break;
                case ABEdge.ABE_RIGHT:
                    mmi.ptMaxSize.x -= 2;
                    mmi.ptMaxTrackSize.x -= 2;
                    break;
                case ABEdge.ABE_TOP:
                    mmi.ptMaxPosition.y += 2;
                    mmi.ptMaxTrackSize.y -= 2;
                    mmi.ptMaxSize.y -= 2;
                    break;
                case ABEdge.ABE_BOTTOM:
                    mmi.ptMaxSize.y -= 2;
                    mmi.ptMaxTrackSize.y -= 2;
                    break;
                default:
                    break;
            }

            return mmi;
        }

        private enum ABEdge : int
        {
            ABE_LEFT = 0,
            ABE_TOP,
            ABE_RIGHT,
            ABE_BOTTOM
        }

        private static ABEdge GetEdge(RECT rc)
        {
            // Infers the edge from the taskbar rectangle. Example with left, top, right, bottom:
            // 0,0,40,1080 has equal top and left and is taller than wide, so ABE_LEFT.
            // 0,1040,1920,1080 has top greater than left, so ABE_BOTTOM. Anything else falls to
            // ABE_RIGHT.
            if (rc.top == rc.left && rc.bottom > rc.right)
                return ABEdge.ABE_LEFT;
            else if (rc.top == rc.left && rc.bottom < rc.right)
                return ABEdge.ABE_TOP;
            else if (rc.top > rc.left)
                return ABEdge.ABE_BOTTOM;
            else
                return ABEdge.ABE_RIGHT;
        }

        [DllImport("shell32", CallingConvention = CallingConvention.StdCall)]
        private static extern int SHAppBarMessage(int dwMessage, ref APPBARDATA pData);

        [DllImport("user32", SetLastError = true)]
        private static extern IntPtr FindWindow(String lpClassName, String lpWindowName);

        [DllImport("user32")]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, MONITORINFO lpmi);
        [DllImport("user32")]
        private static extern IntPtr MonitorFromWindow(IntPtr handle, int flags);
        [DllImport("user32.dll")]
        private static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, EnumMonitorsDelegate lpfnEnum, IntPtr dwData);

        private delegate bool EnumMonitorsDelegate(IntPtr hMonitor, IntPtr hdcMonitor, IntPtr lprcMonitor, IntPtr dwData);

        /// <summary>
        /// The field order left, top, right, bottom matches the Win32 RECT layout that the native
        /// calls read and write.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public bool IntersectsWith(RECT rect)
            {
                return this.right > rect.left && this.left < rect.right && this.top < rect.bottom && this.bottom > rect.top;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private class MONITORINFO
        {
            /// <summary>
            /// cbSize must hold the structure size for GetMonitorInfo to fill the structure, so it
            /// is set at construction.
            /// </summary>
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor = new RECT();
            public RECT rcWork = new RECT();
            public int dwFlags = 0;
        }

        private struct POINT
        {
            public int x;
            public int y;

            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        /// <summary>
        /// The field order matches the Win32 MINMAXINFO, so PtrToStructure and StructureToPtr map
        /// lParam correctly.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct MINMAXINFO
        {
            public POINT ptReserved;
            public POINT ptMaxSize;
            public POINT ptMaxPosition;
            public POINT ptMinTrackSize;
            public POINT ptMaxTrackSize;
        };

        /// <summary>
        /// Values count up from zero, so the member order fixes the message numbers passed to
        /// SHAppBarMessage and must not change.
        /// </summary>
        private enum ABMsg : int
        {
            ABM_NEW = 0,
            ABM_REMOVE,
            ABM_QUERYPOS,
            ABM_SETPOS,
            ABM_GETSTATE,
            ABM_GETTASKBARPOS,
            ABM_ACTIVATE,
            ABM_GETAUTOHIDEBAR,
            ABM_SETAUTOHIDEBAR,
            ABM_WINDOWPOSCHANGED,
            ABM_SETSTATE
        }

        private struct APPBARDATA
        {
            public int cbSize;
            public IntPtr hWnd;
            public int uCallbackMessage;
            public int uEdge;
            public RECT rc;
            public bool lParam;
        }
    }
}
