/*
 * COM interop event sink for UI data sources. Disconnect takes the source being detached and
 * returns an HRESULT instead of throwing.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Shell.Interop
{
    [Guid("515953AC-99C6-4F1B-8645-636A57E4B1E2")]
    [ComImport]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsUIEventSink
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int Disconnect([In] [MarshalAs(UnmanagedType.Interface)] IVsUISimpleDataSource pSource);
    }
}
