/*
 * Presents an engine-side IStackFrame to the Visual Studio debugger as a stack frame, and also as
 * the expression context for that frame. The code context is built once on first use and then
 * reused. The document context is also built on first use, from that code context and the frame's
 * source span. Locals come from the frame's async GetLocalsAsync, which is run to completion
 * through the engine's DeadlocksMitigationService. EnumProperties and GetDebugProperty get their
 * locals through CreateLocalProperties, while ParseText repeats the same fetch itself. Engine and
 * StackFrame must be set before any member that builds a context or reads locals.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    public class AD7StackFrame : IDebugStackFrame2, IDebugExpressionContext2
    {
        public AD7Engine Engine { get; set; }
        public AD7Thread Thread { get; set; }
        public IStackFrame StackFrame { get; set; }

        /// <summary>
        /// Cached code context, created the first time CodeContext is read, so GetCodeContext and
        /// the document context share one instance.
        /// </summary>
        private AD7MemoryAddress codeContext;

        private AD7MemoryAddress CodeContext
        {
            get
            {
                if (this.codeContext == null)
                    this.codeContext = new AD7MemoryAddress(this.Engine, this.StackFrame);
                return this.codeContext;
            }
        }

        /// <summary>
        /// Cached document context; reading DocumentContext for the first time also forces the code
        /// context to be created.
        /// </summary>
        private AD7DocumentContext documentContext;

        private AD7DocumentContext DocumentContext
        {
            get
            {
                if (this.documentContext == null)
                    documentContext = new AD7DocumentContext(this.CodeContext, this.StackFrame.SourceSpan);
                return this.documentContext;
            }
        }

        /// <summary>
        /// No contexts are created here; they are built only when first requested.
        /// </summary>
        internal AD7StackFrame(AD7Engine engine, AD7Thread thread, IStackFrame frame)
        {
            this.Engine = engine;
            this.Thread = thread;
            this.StackFrame = frame;
        }

        #region IDebugStackFrame2 Members

        /// <summary>
        /// Chooses what to return by the filter GUID. The three combined locals filters and the
        /// plain locals filter all return the frame's locals. The arguments filter returns
        /// CreateParameterProperties' result, which has zero entries. Any other filter returns
        /// E_NOTIMPL with elementsReturned 0 and a null enumerator.
        /// </summary>
        public int EnumProperties(enum_DEBUGPROP_INFO_FLAGS dwFields, uint nRadix, ref Guid guidFilter, uint dwTimeout, out uint elementsReturned, out IEnumDebugPropertyInfo2 enumObject)
        {
            elementsReturned = 0;
            enumObject = null;

            if ((guidFilter == EngineConstants.GuidFilterLocalsPlusArgs) ||
                (guidFilter == EngineConstants.GuidFilterAllLocalsPlusArgs) ||
                (guidFilter == EngineConstants.GuidFilterAllLocals))
            {
                this.CreateLocalProperties(nRadix, out elementsReturned, out enumObject);
                return VSConstants.S_OK;
            }
            else if (guidFilter == EngineConstants.GuidFilterLocals)
            {
                this.CreateLocalProperties(nRadix, out elementsReturned, out enumObject);
                return VSConstants.S_OK;
            }
            else if (guidFilter == EngineConstants.GuidFilterArgs)
            {
                this.CreateParameterProperties(nRadix, out elementsReturned, out enumObject);
                return VSConstants.S_OK;
            }
            else
            {
                return VSConstants.E_NOTIMPL;
            }
        }

        public int GetCodeContext(out IDebugCodeContext2 ppCodeCxt)
        {
            ppCodeCxt = this.CodeContext;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Wraps all of the frame's locals, formatted in radix 10, in one AD7LocalsProperty.
        /// </summary>
        public int GetDebugProperty(out IDebugProperty2 ppProperty)
        {
            ppProperty = null;
            uint elementsReturned;
            IEnumDebugPropertyInfo2 enumObject;
            this.CreateLocalProperties(10, out elementsReturned, out enumObject);
            ppProperty = new AD7LocalsProperty(enumObject);
            return VSConstants.S_OK;
        }

        public int GetDocumentContext(out IDebugDocumentContext2 ppCxt)
        {
            ppCxt = this.DocumentContext;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The frame is its own expression context, so expressions from the returned context are
        /// parsed by ParseText on this object.
        /// </summary>
        public int GetExpressionContext(out IDebugExpressionContext2 ppExprCxt)
        {
            ppExprCxt = this;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Fills only pFrameInfo[0] and does not use nRadix, so the caller must pass an array with
        /// at least one element.
        /// </summary>
        public int GetInfo(enum_FRAMEINFO_FLAGS dwFieldSpec, uint nRadix, FRAMEINFO[] pFrameInfo)
        {
            this.SetFrameInfo(dwFieldSpec, out pFrameInfo[0]);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The language name here is the same one SetFrameInfo writes into m_bstrLanguage.
        /// </summary>
        public int GetLanguageInfo(ref string pbstrLanguage, ref Guid pguidLanguage)
        {
            pbstrLanguage = "JavaScript";
            pguidLanguage = EngineConstants.JavaScriptLanguageGuid;
            return VSConstants.S_OK;
        }

        public int GetName(out string pbstrName)
        {
            // The doubled braces in the format produce literal braces: function "foo" in file
            // "app.js" gives "{ foo app.js }".
            pbstrName = string.Format(CultureInfo.CurrentCulture, "{{ {0} {1} }}", this.StackFrame.FunctionName, this.StackFrame.FileName);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Both bounds are reported as zero.
        /// </summary>
        public int GetPhysicalStackRange(out ulong paddrMin, out ulong paddrMax)
        {
            paddrMin = 0UL;
            paddrMax = 0UL;
            return VSConstants.S_OK;
        }

        public int GetThread(out IDebugThread2 ppThread)
        {
            ppThread = this.Thread;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Always returns S_OK with an AD7Expression and never reports a parse error. If pszCode
        /// equals a local's Expression under an ordinal comparison, that local's Expression string
        /// is passed on; otherwise pszCode is passed as given.
        /// </summary>
        public int ParseText(string pszCode, enum_PARSEFLAGS dwFlags, uint nRadix, out IDebugExpression2 ppExpr, out string pbstrError, out uint pichError)
        {
            pbstrError = string.Empty;
            pichError = 0;
            ppExpr = null;

            IEnumerable<IEvaluationResult> locals = null;
            // Run must have finished the lambda before the next line reads locals, which is still
            // null until the await completes.
            Engine.DeadlocksMitigationService.Run(async () => { locals = await StackFrame.GetLocalsAsync(); });

            var local = locals.FirstOrDefault(l => String.CompareOrdinal(l.Expression, pszCode) == 0);

            if (local != null)
            {
                ppExpr = new AD7Expression(this, local.Expression);
            }
            else
            {
                ppExpr = new AD7Expression(this, pszCode);
            }

            return VSConstants.S_OK;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Fills only the fields whose flags are set in dwFieldSpec, and sets the matching bit in
        /// m_dwValidFields for each, so the caller knows which fields hold data.
        /// </summary>
        public void SetFrameInfo(enum_FRAMEINFO_FLAGS dwFieldSpec, out FRAMEINFO frameInfo)
        {
            frameInfo = new FRAMEINFO();

            if ((dwFieldSpec & enum_FRAMEINFO_FLAGS.FIF_FUNCNAME) != 0)
            {
                // A normal function keeps its name and gets a file suffix. For example, "foo" with
                // FileName "<unknown>" becomes "foo in unknown file". With a path free of invalid
                // path characters, such as "C:\src\app.js", it becomes "foo in app.js". Otherwise
                // the full FileName is used.
                var locationString = StackFrame.FunctionName;
                if (locationString != "<module>") // This always happens at module level and is just confusing.
                {
                    if (StackFrame.FileName == "<unknown>")
                        locationString = string.Format(CultureInfo.CurrentCulture, "{0} in unknown file", locationString);
                    else
                        locationString = string.Format(CultureInfo.CurrentCulture, "{0} in {1}", locationString, StackFrame.FileName.IndexOfAny(Path.GetInvalidPathChars()) == -1 ? Path.GetFileName(StackFrame.FileName) : StackFrame.FileName);
                }
                else if (StackFrame.FileName.IndexOfAny(Path.GetInvalidPathChars()) == -1)
                    locationString = string.Format(CultureInfo.CurrentCulture, "{0} in {1}", locationString, Path.GetFileName(StackFrame.FileName));
                else if (StackFrame.FileName.EndsWith("<string>", StringComparison.OrdinalIgnoreCase))
                    locationString = "<eval or exec>";
                else
                    locationString = string.Format(CultureInfo.CurrentCulture, "{0} in unknown file", StackFrame.FileName);
                frameInfo.m_bstrFuncName = string.Format(CultureInfo.CurrentCulture, "{0}, line {1}", locationString, StackFrame.SourceSpan.AsOneBased().StartPosition.Line);
                frameInfo.m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_FUNCNAME;
            }
            if ((dwFieldSpec & enum_FRAMEINFO_FLAGS.FIF_LANGUAGE) != 0)
            {
                frameInfo.m_bstrLanguage = "JavaScript";
                frameInfo.m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_LANGUAGE;
            }
            if ((dwFieldSpec & enum_FRAMEINFO_FLAGS.FIF_MODULE) != 0)
            {
                // A valid path yields its name without extension, so "C:\src\app.js" gives "app".
                // Invalid paths fall back to the same "<string>" and unknown rules as the function
                // name.
                if (StackFrame.FileName.IndexOfAny(Path.GetInvalidPathChars()) == -1)
                    frameInfo.m_bstrModule = Path.GetFileNameWithoutExtension(StackFrame.FileName);
                else if (StackFrame.FileName.EndsWith("<string>", StringComparison.OrdinalIgnoreCase))
                    frameInfo.m_bstrModule = "<eval or exec>";
                else
                    frameInfo.m_bstrModule = "<unknown>";
                frameInfo.m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_MODULE;
            }
            if ((dwFieldSpec & enum_FRAMEINFO_FLAGS.FIF_FRAME) != 0)
            {
                frameInfo.m_pFrame = this;
                frameInfo.m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_FRAME;
            }
            if ((dwFieldSpec & enum_FRAMEINFO_FLAGS.FIF_DEBUGINFO) != 0)
            {
                // Every frame is reported as having debug info; the stale-code flag below is
                // always cleared.
                frameInfo.m_fHasDebugInfo = 1;
                frameInfo.m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_DEBUGINFO;
            }
            if ((dwFieldSpec & enum_FRAMEINFO_FLAGS.FIF_STALECODE) != 0)
            {
                frameInfo.m_fStaleCode = 0;
                frameInfo.m_dwValidFields |= enum_FRAMEINFO_FLAGS.FIF_STALECODE;
            }
        }

        /// <summary>
        /// Fetches locals synchronously and stores their count in elementsReturned. Each local
        /// becomes a DEBUG_PROPERTY_INFO with name, type, value and attributes in the given radix,
        /// and the enumerator keeps the order the locals were fetched in.
        /// </summary>
        private void CreateLocalProperties(uint radix, out uint elementsReturned, out IEnumDebugPropertyInfo2 enumObject)
        {
            elementsReturned = 0;
            var infos = new List<DEBUG_PROPERTY_INFO>();
            IEnumerable<IEvaluationResult> locals = null;
            Engine.DeadlocksMitigationService.Run(async () => { locals = await StackFrame.GetLocalsAsync(); });

            // Count() and the foreach below both enumerate locals, so the sequence is walked
            // twice.
            elementsReturned += (uint)locals.Count();

            foreach (var avar in locals)
            {
                var avarprop = new AD7Property(this, avar);
                infos.Add(avarprop.ConstructDebugPropertyInfo(radix, enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_NAME | enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_TYPE | enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_VALUE | enum_DEBUGPROP_INFO_FLAGS.DEBUGPROP_INFO_ATTRIB));
            }

            enumObject = new AD7PropertyInfoEnum(infos.ToArray());
        }

        /// <summary>
        /// Builds an enumerator with no entries and leaves elementsReturned at 0, so the arguments
        /// filter lists nothing.
        /// </summary>
        private void CreateParameterProperties(uint radix, out uint elementsReturned, out IEnumDebugPropertyInfo2 enumObject)
        {
            elementsReturned = 0;
            var infos = new List<DEBUG_PROPERTY_INFO>();
            enumObject = new AD7PropertyInfoEnum(infos.ToArray());
        }
        #endregion
    }
}
