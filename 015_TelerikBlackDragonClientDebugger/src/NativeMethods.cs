/*
 * Imports StrCmpLogicalW, which compares strings treating digit runs numerically, so "file2" sorts
 * before "file10".
 */
using System.Runtime.InteropServices;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    internal static class NativeMethods
    {
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern int StrCmpLogicalW(string x, string y);
    }
}
