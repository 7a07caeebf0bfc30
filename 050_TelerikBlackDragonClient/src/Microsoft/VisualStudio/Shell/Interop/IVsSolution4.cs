/*
 * COM interop calls that reload or unload a solution project identified by its GUID, with unload
 * also taking a status value. Both return an HRESULT instead of throwing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Shell.Interop
{
    [Guid("D2FB5B25-EAF0-4BE9-8E9B-F2C662AB9826")]
    [ComImport]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsSolution4
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int ReloadProject([In] ref Guid guidProjectID);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int UnloadProject([In] ref Guid guidProjectID, [In] uint dwUnloadStatus);
    }
}
