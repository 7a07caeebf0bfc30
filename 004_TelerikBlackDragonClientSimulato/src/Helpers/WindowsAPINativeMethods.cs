/*
 * Bit flags for the Win32 SetErrorMode call and its P/Invoke declaration. The flags combine
 * bitwise, and the call returns the error mode that was in effect before.
 */
using System;

namespace Telerik.BlackDragon.Client.Simulator.Helpers
{
    using System;
    using System.Runtime.InteropServices;

    [Flags]
    public enum ErrorModes : uint
    {
        SYSTEM_DEFAULT = 0x0,
        SEM_FAILCRITICALERRORS = 0x0001,
        SEM_NOALIGNMENTFAULTEXCEPT = 0x0004,
        SEM_NOGPFAULTERRORBOX = 0x0002,
        SEM_NOOPENFILEERRORBOX = 0x8000
    }

    public static class WindowsAPINativeMethods
    {
        [DllImport("kernel32.dll")]
        public static extern ErrorModes SetErrorMode(ErrorModes uMode);
    }
}
