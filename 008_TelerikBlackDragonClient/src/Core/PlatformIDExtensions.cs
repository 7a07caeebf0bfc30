/*
 * Classifies a PlatformID value: only Win32NT counts as Windows, while either MacOSX or Unix
 * counts as Darwin.
 */
using System;

namespace Telerik.BlackDragon.Client.Core
{
    public static class PlatformIDExtensions
    {
        public static bool IsWindows(this PlatformID platformID)
        {
            return platformID == PlatformID.Win32NT;
        }

        public static bool IsDarwin(this PlatformID platformID)
        {
            return platformID == PlatformID.MacOSX || platformID == PlatformID.Unix;
        }
    }
}
