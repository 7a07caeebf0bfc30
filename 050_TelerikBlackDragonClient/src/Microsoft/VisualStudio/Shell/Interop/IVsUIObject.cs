/*
 * COM interop UI object whose data get_Data reads as a VARIANT marshalled to object, returning the
 * HRESULT.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Shell.Interop
{
    [Guid("86FD1A37-A8C2-41DF-98FA-086D79BFD33E")]
    [ComImport]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsUIObject
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int get_Data([MarshalAs(UnmanagedType.Struct)] out object pVar);
    }
}
