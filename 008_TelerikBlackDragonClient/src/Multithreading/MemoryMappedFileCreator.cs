/*
 * Creates or opens a named, read-write memory-mapped file whose access list gives full control to
 * the Everyone group, so other processes and accounts can open the same mapping. IsSupported
 * reports whether the current platform is Windows.
 */
namespace Telerik.BlackDragon.Client.Multithreading
{
    using System;
    using System.IO;
    using System.IO.MemoryMappedFiles;
    using System.Security.AccessControl;
    using System.Security.Principal;

    using Telerik.BlackDragon.Client.Core;

    public static class MemoryMappedFileCreator
    {
        public static bool IsSupported
        {
            get
            {
                var currentPlatform = Environment.OSVersion.Platform;
                return currentPlatform.IsWindows();
            }
        }

        public static MemoryMappedFile Create(string name, long size)
        {
            var everyoneSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);

            var security = new MemoryMappedFileSecurity();
            var rule = new AccessRule<MemoryMappedFileRights>(everyoneSid, MemoryMappedFileRights.FullControl, AccessControlType.Allow);
            security.AddAccessRule(rule);

            // CreateOrOpen attaches to an existing mapping with this name instead of failing, so
            // processes that use the same name share the memory.
            var file = MemoryMappedFile.CreateOrOpen(name, size, MemoryMappedFileAccess.ReadWrite, MemoryMappedFileOptions.None, security, HandleInheritability.None);
            return file;
        }
    }
}
