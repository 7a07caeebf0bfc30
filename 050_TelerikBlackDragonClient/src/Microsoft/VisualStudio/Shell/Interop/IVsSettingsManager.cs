/*
 * COM interop settings manager that returns a read-only or a writable settings store for a scope.
 * With PreserveSig the HRESULT comes back as the int result, so callers check it before using the
 * out store.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudio.Shell.Interop
{
    [Guid("94D59A1D-A3A8-46AB-B1DE-B7F034018137")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IVsSettingsManager
    {
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetReadOnlySettingsStore([In] uint scope, [MarshalAs(UnmanagedType.Interface)] out IVsSettingsStore store);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetWritableSettingsStore([In] uint scope, [MarshalAs(UnmanagedType.Interface)] out IVsWritableSettingsStore writableStore);
    }
}
