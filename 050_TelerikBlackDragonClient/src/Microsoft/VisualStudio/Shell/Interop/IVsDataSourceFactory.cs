/*
 * COM interop factory that returns a UI data source for a GUID and a flag. PreserveSig returns the
 * HRESULT as the int result instead of throwing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Shell.Interop
{
    [Guid("24034437-CB2E-47DD-AE2B-14D56481A2F0")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IVsDataSourceFactory
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetDataSource([In] ref Guid guid, [In] uint dw, [MarshalAs(UnmanagedType.Interface)] out IVsUIDataSource ppUIDataSource);
    }
}
