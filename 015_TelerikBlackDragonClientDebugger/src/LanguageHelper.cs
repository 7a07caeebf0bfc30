/*
 * Gives the debug engine two Visual Studio lookups by file name. TryMapLanguageInfo maps the .js
 * and .ts extensions, ignoring case, to a language name and one shared script debug language guid.
 * GetValidLineSpan asks the language service of a document in the running document table where a
 * breakpoint at a given position really falls. It gets the document's text buffer, obtains the
 * buffer's IVsLanguageDebugInfo and validates the location. Whenever a step does not succeed, it
 * returns a span covering only the given position.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using System;
using System.IO;
using System.Runtime.InteropServices;
using ServiceProvider = Microsoft.VisualStudio.Shell.ServiceProvider;
using IMicrosoftServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    public static class LanguageHelper
    {
        public static bool TryMapLanguageInfo(string fileName, out string languageName, out Guid languageGuid)
        {
            // Path.GetExtension keeps the leading dot, so the comparisons include it, and a name
            // with no extension matches neither.
            string fileExtension = Path.GetExtension(fileName);
            if (fileExtension.EqualsOrdinalIgnoreCase(".js"))
            {
                languageName = "JavaScript";
                languageGuid = EngineConstants.ScriptDebugLanguagegGuid;
                return true;
            }
            else if (fileExtension.EqualsOrdinalIgnoreCase(".ts"))
            {
                languageName = "TypeScript";
                languageGuid = EngineConstants.ScriptDebugLanguagegGuid;
                return true;
            }

            // For an unknown extension both out values are set to empty values, so callers should
            // read them only when true is returned.
            languageName = null;
            languageGuid = Guid.Empty;
            return false;
        }

        /// <summary>
        /// Find the valid line span that corresponds to the source position.
        /// </summary>
        public static SourceSpan GetValidLineSpan(string fileName, SourcePosition sourcePosition)
        {
            IMicrosoftServiceProvider serviceProvider =
                ServiceProvider.GlobalProvider.GetService<IMicrosoftServiceProvider>();

            var documentTable = 
                (IVsRunningDocumentTable)Package.GetGlobalService(typeof(SVsRunningDocumentTable));

            // If either service is unavailable, nothing is looked up and the fallback span is
            // returned.
            if (serviceProvider != null && documentTable != null)
            {
                IVsHierarchy hierarchy;
                IntPtr documentData;
                uint itemId, cookie;

                // RDT_NoLock finds the document without taking a read or edit lock, and a file
                // that is not in the running document table gets the fallback span.
                int hr = documentTable.FindAndLockDocument(
                    (uint)_VSRDTFLAGS.RDT_NoLock,
                    fileName,
                    out hierarchy,
                    out itemId,
                    out documentData,
                    out cookie);

                if (hr == VSConstants.S_OK)
                {
                    try
                    {
                        // The document data is either the text buffer itself or an object that
                        // provides it, so both casts are tried.
                        var opaqueData = Marshal.GetObjectForIUnknown(documentData);
                        var textLines = opaqueData as IVsTextLines;
                        if (textLines == null)
                        {
                            var textBufferProvider = opaqueData as IVsTextBufferProvider;
                            if (textBufferProvider != null)
                            {
                                EngineUtils.CheckOk(textBufferProvider.GetTextBuffer(out textLines));
                            }
                        }

                        if (textLines != null)
                        {
                            Guid iid = typeof(IVsLanguageInfo).GUID;
                            Guid languageServiceGuid;
                            EngineUtils.CheckOk(textLines.GetLanguageServiceID(out languageServiceGuid));
                            IntPtr infoPtr;
                            // The language service is looked up by the buffer's language service
                            // id and queried for IVsLanguageInfo, and the result is then cast to
                            // IVsLanguageDebugInfo.
                            EngineUtils.CheckOk(serviceProvider.QueryService(ref languageServiceGuid, ref iid, out infoPtr));
                            try
                            {
                                var languageDebugInfo = Marshal.GetObjectForIUnknown(infoPtr) as IVsLanguageDebugInfo;
                                if (languageDebugInfo != null)
                                {
                                    var span = new TextSpan[1];
                                    hr = languageDebugInfo.ValidateBreakpointLocation(
                                        textLines,
                                        sourcePosition.Type == SourcePositionType.ZeroBased ? sourcePosition.Line : sourcePosition.Line - 1,
                                        sourcePosition.Type == SourcePositionType.ZeroBased ? sourcePosition.Column : sourcePosition.Column - 1,
                                        span
                                    );
                                    if (hr == VSConstants.S_OK)
                                    {
                                        var textSpan = span[0];
                                        // The validated span is returned zero-based, whatever base
                                        // the input used.
                                        return new SourceSpan(textSpan.iStartLine, textSpan.iEndLine,
                                            textSpan.iStartIndex, textSpan.iEndIndex, SourcePositionType.ZeroBased);
                                    }
                                }
                            }
                            finally
                            {
                                // This runs in finally so the reference from QueryService is
                                // dropped even when the cast fails or validation does not succeed.
                                Marshal.Release(infoPtr);
                            }
                        }
                    }
                    finally
                    {
                        // Releases the document data pointer returned by FindAndLockDocument and
                        // ends the lookup with the same flag and cookie.
                        Marshal.Release(documentData);
                        documentTable.UnlockDocument((uint)_VSRDTFLAGS.RDT_NoLock, cookie);
                    }
                }
            }

            // The fallback keeps the caller's position and base, so unlike the validated span it
            // is one-based when the input was one-based.
            return new SourceSpan(sourcePosition, sourcePosition, sourcePosition.Type);
        }
    }
}
