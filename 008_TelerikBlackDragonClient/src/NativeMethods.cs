/*
 * Imports SetForegroundWindow from user32; SetLastError lets callers read the Win32 error after a
 * false return.
 */
using System;
using System.Runtime.InteropServices;

namespace Telerik.BlackDragon.Client
{
    public static class NativeMethods
    {
        [DllImport("user32.dll", SetLastError=true, CharSet = CharSet.Auto)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
    }
}
