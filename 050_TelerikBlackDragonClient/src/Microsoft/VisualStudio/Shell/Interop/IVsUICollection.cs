/*
 * COM interop collection of UI data sources, extending IVsUISimpleDataSource and IVsUIDispatch,
 * with a count and indexed item access. Advising change events yields a cookie, which must be
 * passed back to unadvise the same listener; each method declared here returns an HRESULT through
 * PreserveSig.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Shell.Interop
{
    [Guid("F9362B93-C6FD-4C51-8AF9-B4BC13953E6C")]
    [ComImport]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsUICollection : IVsUISimpleDataSource, IVsUIDispatch
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int get_Count(out uint pnCount);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetItem([In] uint nItem, [MarshalAs(UnmanagedType.Interface)] out IVsUIDataSource pVsUIDataSource);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int AdviseCollectionChangeEvents([In] [MarshalAs(UnmanagedType.Interface)] IVsUICollectionChangeEvents pAdvise, out uint pCookie);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int UnadviseCollectionChangeEvents([In] uint cookie);
    }
}
