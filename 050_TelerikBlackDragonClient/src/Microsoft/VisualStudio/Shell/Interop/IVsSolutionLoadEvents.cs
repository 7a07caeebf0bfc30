/*
 * COM interop callback interface for solution load notifications: before a solution opens, around
 * background load, and before and after each project batch. Implementers return an HRESULT from
 * each method, since PreserveSig disables exception translation; the batch query can set its out
 * flag to postpone loading to the next idle time.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Shell.Interop
{
    [Guid("6ACFF38A-0D6C-4792-B9D2-9469D60A2AD7")]
    [ComImport]
    [TypeIdentifier]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsSolutionLoadEvents
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int OnBeforeOpenSolution([In] [MarshalAs(UnmanagedType.LPWStr)] string pszSolutionFilename);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int OnBeforeBackgroundSolutionLoadBegins();

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int OnQueryBackgroundLoadProjectBatch(out bool pfShouldDelayLoadToNextIdle);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int OnBeforeLoadProjectBatch([In] bool fIsBackgroundIdleBatch);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int OnAfterLoadProjectBatch([In] bool fIsBackgroundIdleBatch);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int OnAfterBackgroundSolutionLoadComplete();
    }
}
