/*
 * Shows a window's system menu at the mouse pointer and carries out the entry the user picks. The
 * menu is opened with the return-command flag, so the call blocks and returns the chosen command
 * ID instead of sending it. That ID is then posted to the window as a system command, and 0,
 * meaning nothing was chosen, posts nothing.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace Telerik.BlackDragon.Client.UI.Helpers
{
    public static class SystemMenuHelper
    {
        #region Entry points

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(
            IntPtr hWnd,
            bool bRevert);
        
        [DllImport("user32.dll")]
        private static extern int TrackPopupMenu(
            int hMenu,            
            int wFlags,            
            int x,            
            int y,            
            int nReserved,            
            int hwnd,            
            ref RECT lprc);
        
        [DllImport("User32.dll")]
        private static extern int PostMessage(
            int hWnd,            
            int Msg,            
            int wParam,
            int lParam);

        #endregion

        #region Constants

        /// <summary>
        /// Win32 message and TrackPopupMenu flag values; TPM_RIGHTBUTTON lets the right mouse
        /// button pick menu entries.
        /// </summary>
        private const int WM_SYSCOMMAND = 274;
        private const int TPM_RIGHTBUTTON = 2;
        private const int TPM_RETURNCMD = 256;
        
        #endregion

        #region Routines

        public static void ShowSystemMenu(Window window)
        {
            var interopHelper = new WindowInteropHelper(window);
            
            // Because the SystemMenu always appears and left border of Window even 
            // if user right clicks Title Bar, we need to take window border  into account.
            var point = window.PointToScreen(Mouse.GetPosition(window)) + new Vector(1, 1);
            
            // Passing false returns the window's current system menu rather than resetting it to
            // the default.
            var popopMenuHwnd = GetSystemMenu(interopHelper.Handle, false);
           
            var rect = new RECT();
            var hwnd = interopHelper.Handle.ToInt32();

            var menuReturnCode = TrackPopupMenu(popopMenuHwnd.ToInt32(), TPM_RETURNCMD | TPM_RIGHTBUTTON,(int)point.X, (int)point.Y, 0, hwnd, ref rect);
            if (menuReturnCode != 0)
            {
                // Posting rather than sending lets the window handle the command after this method
                // has returned.
                PostMessage(hwnd, WM_SYSCOMMAND, menuReturnCode, 0);
            }
        }

        #endregion

        #region Structs

        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        #endregion
    }
}
