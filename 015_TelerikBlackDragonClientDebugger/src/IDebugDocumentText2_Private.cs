/*
 * COM interop declaration of a debugger document-text interface, matched to the native object by
 * its IID and an IUnknown-based layout, so managed code can ask a document for its class id, name,
 * size and text.
 */
using Microsoft.VisualStudio.Debugger.Interop;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    // This is copied from DebuggerUI.dll to have the interop definition here
    [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("4B0645AA-08EF-4CB9-ADB9-0395D6EDAD35")]
    public interface IDebugDocumentText2_Private
    {
        /// <summary>
        /// PreserveSig keeps each HRESULT as the int return value instead of turning failures into
        /// exceptions, so callers must check it; the methods must also stay in vtable order.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetDocumentClassId([Out] out Guid pclsid);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetName([In] enum_GETNAME_TYPE gnType, [Out, MarshalAs(UnmanagedType.BStr)] out string pbstrFileName);

        /// <summary>
        /// GetSize and GetText take raw pointers, so the caller supplies and owns the output
        /// memory.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetSize([In] IntPtr pcNumLines, [In] IntPtr pcNumChars);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        int GetText([In] TEXT_POSITION pos, [In] uint cMaxChars, [In] IntPtr pText, [In] IntPtr pcNumChars);
    }

}
