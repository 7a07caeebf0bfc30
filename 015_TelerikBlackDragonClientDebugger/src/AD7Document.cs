/*
 * Exposes a module's script text to the debugger as a text document and answers name, size and
 * text requests. The script text and its line list are each loaded on first use and then cached,
 * so later changes to the underlying document are not seen. Text positions from the debugger
 * become character offsets by counting newline-separated lines. Results go back through raw
 * pointers written with Marshal.Copy.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using Client.Core;
    using Microsoft.VisualStudio;
    using Microsoft.VisualStudio.Debugger.Interop;

    public class AD7Document : IDebugDocumentText2_Private, IDebugDocument2
    {
        private IDocument document;
        /// <summary>
        /// Stays null until ScriptText is first read; if the document's script is null, it is
        /// fetched again on each read.
        /// </summary>
        private string scriptText;
        /// <summary>
        /// Cached line spans built by GenerateScriptLines, with an empty span at index zero.
        /// </summary>
        private List<SourceSpan> scriptLines;

        public string ScriptText
        {
            get
            {
                if (this.scriptText == null)
                {
                    this.scriptText = document.Script;
                }
                return this.scriptText;
            }
        }

        public List<SourceSpan> ScriptLines
        {
            get
            {
                if (scriptLines == null)
                {
                    scriptLines = GenerateScriptLines();
                }
                return scriptLines;
            }
        }
        
        public AD7Document(IDocument document)
        {
            this.document = document;
        }

        public int GetDocumentClassId(out Guid pclsid)
        {
            pclsid = Guid.Empty;
            return VSConstants.E_NOTIMPL;
        }

        public int GetName(enum_GETNAME_TYPE gnType, out string pbstrFileName)
        {
            switch (gnType)
            {
                // The plain name and URL requests both get the module's full name; every other
                // kind of name falls back to its short name.
                case enum_GETNAME_TYPE.GN_NAME:
                case enum_GETNAME_TYPE.GN_URL:
                    pbstrFileName = this.document.Module.FullName;
                    break;
                default:
                    pbstrFileName = this.document.Module.ShortName;
                    break;
            }

            return VSConstants.S_OK;
        }

        public int GetSize(IntPtr pcNumLines, IntPtr pcNumChars)
        {
            // The line count includes the empty span at index zero, so a three-line script reports
            // 4 lines.
            SetOutParameterValue(pcNumLines, () => ScriptLines.Count);
            SetOutParameterValue(pcNumChars, () => ScriptText != null ? ScriptText.Length : 0);

            return VSConstants.S_OK;
        }

        public int GetText(TEXT_POSITION pos, uint cMaxChars, IntPtr pText, IntPtr pcNumChars)
        {
            // The count is zeroed first, so an invalid text pointer or a null script still leaves
            // a defined value.
            SetOutParameterValue(pcNumChars, () => 0);

            if (pText == IntPtr.Zero)
            {
                return VSConstants.E_INVALIDARG;
            }

            if (ScriptText != null)
            {
                int startPosition = this.OffsetFromTextPos(pos);
                // At most cMaxChars are copied, and none when the start offset is at or past the
                // end. For example, a 10-character script with start 7 and cMaxChars 5 gives a
                // count of 3.
                var count = Math.Min((int)cMaxChars, ScriptText.Length > startPosition ? ScriptText.Length - startPosition : 0);

                Marshal.Copy(ScriptText.ToCharArray(), startPosition, pText, count);

                SetOutParameterValue(pcNumChars, () => count);
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Writes one int when the caller supplied a pointer; a null pointer means the value was
        /// not asked for, and valueFunc is then not run.
        /// </summary>
        private static void SetOutParameterValue(IntPtr outParameter, Func<int> valueFunc)
        {
            if (outParameter != IntPtr.Zero)
            {
                Marshal.Copy(new[] { valueFunc() }, 0, outParameter, 1);
            }
        }

        private List<SourceSpan> GenerateScriptLines()
        {
            var list = new List<SourceSpan>();
            // The leading empty span takes index zero, so the line ReadLine numbers n (zero-based)
            // sits at index n + 1.
            list.Add(new SourceSpan());
            if (this.ScriptText != null)
            {
                using (var reader = new StringReader(this.ScriptText))
                {
                    int lineNumber = 0;
                    string text;
                    while ((text = reader.ReadLine()) != null)
                    {
                        list.Add(SourceSpan.GetValidSpanFromLineText(lineNumber, SourcePositionType.ZeroBased, text));
                        lineNumber++;
                    }
                }
            }
            return list;
        }

        private int OffsetFromTextPos(TEXT_POSITION textPosition)
        {
            if (textPosition.dwLine == 0)
            {
                return (int)textPosition.dwColumn;
            }
            string[] lines = this.ScriptText.Split(new char[]
            {
                '\n'
            });
            int offset = 0;
            for (int i = 0; i < lines.Length && i < (long)((ulong)textPosition.dwLine); i++)
            {
                offset += lines[i].Length + 1;
            }
            return offset + (int)textPosition.dwColumn;
        }
    }
}
