/*
 * Implements a code context over a file name and source span rather than a real address.
 * Breakpoint bindings build it from a file and span, and stack frames build it from the frame,
 * which also sets Module. The matching document context is either set beforehand through
 * SetDocumentContext or made on first request and then reused. GetInfo reports the span's start
 * line as the address, and arithmetic and comparison on contexts are not supported.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using System;
    using System.Globalization;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Debugger.Interop;

    /// <summary>
    /// A code context: a span in a script file, standing for an address in the running program.
    /// </summary>
    public class AD7MemoryAddress : IDebugCodeContext2
    {
        /// <summary>
        /// Cached document context; null until it is set or first requested.
        /// </summary>
        private AD7DocumentContext documentContext;

        public AD7MemoryAddress(AD7Engine engine, string fileName, SourceSpan sourceSpan)
        {
            this.Engine = engine;
            this.FileName = fileName;
            this.SourceSpan = sourceSpan;
        }

        public AD7MemoryAddress(AD7Engine engine, IStackFrame stackFrame)
            : this(engine, stackFrame.FileName, stackFrame.SourceSpan)
        {
            this.Module = stackFrame.Module;
        }

        public AD7Engine Engine { get; private set; }

        /// <summary>
        /// The module of the frame this context was made for; null for a breakpoint's context.
        /// </summary>
        public IModule Module { get; private set; }

        public string FileName { get; private set; }

        public SourceSpan SourceSpan { get; private set; }

        internal void SetDocumentContext(AD7DocumentContext context)
        {
            this.documentContext = context;
        }

        public int GetDocumentContext(out IDebugDocumentContext2 ppSrcCxt)
        {
            // Made lazily and kept, so repeated calls return the same object; a context given to
            // SetDocumentContext before the first call is used instead.
            if (this.documentContext == null)
            {
                this.documentContext = new AD7DocumentContext(this, this.SourceSpan);
            }

            ppSrcCxt = this.documentContext;
            return VSConstants.S_OK;
        }

        public int GetLanguageInfo(ref string pbstrLanguage, ref Guid pguidLanguage)
        {
            // Returns E_FAIL when the helper cannot map the file name to a language.
            return LanguageHelper.TryMapLanguageInfo(this.FileName, out pbstrLanguage, out pguidLanguage) ? VSConstants.S_OK : VSConstants.E_FAIL;
        }

        public int GetName(out string pbstrName)
        {
            pbstrName = null;
            return VSConstants.E_NOTIMPL;
        }

        /// <summary>
        /// The address is the one-based start line, and the module is the file.
        /// </summary>
        public int GetInfo(enum_CONTEXT_INFO_FIELDS dwFields, CONTEXT_INFO[] pinfo)
        {
            // Starts with no fields marked and adds a flag only for each field actually written,
            // so unrequested fields stay unset.
            pinfo[0].dwFields = 0;
            if ((dwFields & enum_CONTEXT_INFO_FIELDS.CIF_ADDRESS) != 0)
            {
                // Formatted with the invariant culture, so the address text does not depend on the
                // user's locale.
                pinfo[0].bstrAddress = this.SourceSpan.AsOneBased().StartPosition.Line.ToString(CultureInfo.InvariantCulture);
                pinfo[0].dwFields |= enum_CONTEXT_INFO_FIELDS.CIF_ADDRESS;
            }

            if ((dwFields & enum_CONTEXT_INFO_FIELDS.CIF_MODULEURL) != 0)
            {
                pinfo[0].bstrModuleUrl = this.FileName;
                pinfo[0].dwFields |= enum_CONTEXT_INFO_FIELDS.CIF_MODULEURL;
            }

            return VSConstants.S_OK;
        }

        public int Add(ulong dwCount, out IDebugMemoryContext2 ppMemCxt)
        {
            ppMemCxt = null;
            return VSConstants.E_NOTIMPL;
        }

        public int Subtract(ulong dwCount, out IDebugMemoryContext2 ppMemCxt)
        {
            ppMemCxt = null;
            return VSConstants.E_NOTIMPL;
        }

        public int Compare(enum_CONTEXT_COMPARE Compare, IDebugMemoryContext2[] rgpMemoryContextSet, uint dwMemoryContextSetLen, out uint pdwMemoryContext)
        {
            pdwMemoryContext = 0;
            return VSConstants.E_NOTIMPL;
        }
    }
}
