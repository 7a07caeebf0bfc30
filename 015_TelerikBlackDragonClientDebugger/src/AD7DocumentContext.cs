/*
 * Ties a code context to a place in source, so the debugger can ask for that place's file name,
 * language, document and statement range. Name, module and engine all come from the wrapped memory
 * address. The span passed at construction overrides only the columns of the statement range. A
 * document object is offered only for script names that contain no path separator, and it is built
 * from the module's own document.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using System;
    using System.IO;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Debugger.Interop;

    internal class AD7DocumentContext : IDebugDocumentContext2
    {
        private AD7MemoryAddress codeContext;
        /// <summary>
        /// Supplies the start and end columns in GetStatementRange; the lines still come from the
        /// code context's own span.
        /// </summary>
        private SourceSpan overriddenSourceSpan;

        public AD7Engine Engine { get { return this.codeContext.Engine; } }

        public IModule Module { get { return this.codeContext.Module; } }

        private string FileName
        {
            get
            { return this.codeContext.FileName; }
        }

        private bool IsDynamicScript
        {
            get
            {
                // A name with neither directory separator counts as dynamic; any name containing
                // either separator does not.
                return this.FileName.IndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) == -1;
            }
        }

        public AD7DocumentContext(AD7MemoryAddress codeContext, SourceSpan sourceSpan)
        {
            this.codeContext = codeContext;
            this.overriddenSourceSpan = sourceSpan;
        }

        public int Compare(enum_DOCCONTEXT_COMPARE Compare, IDebugDocumentContext2[] rgpDocContextSet, uint dwDocContextSetLen, out uint pdwDocContext)
        {
            pdwDocContext = 0;
            return VSConstants.E_NOTIMPL;
        }

        public int EnumCodeContexts(out IEnumDebugCodeContexts2 ppEnumCodeCxts)
        {
            // The enumerator holds exactly one code context: the one this context wraps.
            AD7MemoryAddress[] rgCodeContexts = new AD7MemoryAddress[1];
            rgCodeContexts[0] = this.codeContext;
            ppEnumCodeCxts = new AD7CodeContextEnum(rgCodeContexts);
            return VSConstants.S_OK;
        }

        public int GetDocument(out IDebugDocument2 ppDocument)
        {
            ppDocument = null;
            // For names with a path, or when no module is known, no document is made here; the
            // method then returns E_FAIL with a null document.
            if (IsDynamicScript)
            {
                if (Module != null)
                {
                    ppDocument = new AD7Document(Module.Document);
                }
            }

            if (ppDocument == null)
            {
                return VSConstants.E_FAIL;
            }
            else
            {
                return VSConstants.S_OK;
            }
        }

        public int GetLanguageInfo(ref string pbstrLanguage, ref Guid pguidLanguage)
        {
            // The language is chosen from the file name; a name that cannot be mapped yields
            // E_FAIL.
            if (LanguageHelper.TryMapLanguageInfo(this.FileName, out pbstrLanguage, out pguidLanguage))
            {
                return VSConstants.S_OK;
            }
            return VSConstants.E_FAIL;
        }

        public int GetName(enum_GETNAME_TYPE gnType, out string pbstrFileName)
        {
            pbstrFileName = this.FileName;
            if (pbstrFileName == null)
            {
                return VSConstants.E_FAIL;
            }
            else
            {
                return VSConstants.S_OK;
            }
        }

        public int GetSourceRange(TEXT_POSITION[] pBegPosition, TEXT_POSITION[] pEndPosition)
        {
            // Not implemented
            return VSConstants.E_NOTIMPL;
        }

        public int GetStatementRange(TEXT_POSITION[] pBegPosition, TEXT_POSITION[] pEndPosition)
        {
            var overriddenSourceSpan = this.overriddenSourceSpan.AsZeroBased();
            var ad7MemoryAddressSourceSpan = this.codeContext.SourceSpan.AsZeroBased();

            pBegPosition[0].dwColumn = (uint)overriddenSourceSpan.StartPosition.Column;
            pBegPosition[0].dwLine = (uint)ad7MemoryAddressSourceSpan.StartPosition.Line;

            pEndPosition[0].dwColumn = (uint)overriddenSourceSpan.EndPosition.Column;
            pEndPosition[0].dwLine = (uint)ad7MemoryAddressSourceSpan.EndPosition.Line;

            return VSConstants.S_OK;
        }

        public int Seek(int nCount, out IDebugDocumentContext2 ppDocContext)
        {
            ppDocContext = null;
            return VSConstants.E_NOTIMPL;
        }
    }
}
