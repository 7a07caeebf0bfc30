/*
 * Marks each occurrence of a search word within the requested spans with a tooltip tag.
 * UpdateSearchWord stores the word and reports changed tags over the whole current snapshot, so
 * the editor asks GetTags again.
 */
using System;
using System.Collections.Generic;
using Telerik.Windows.Documents.Code.Editor;
using Telerik.Windows.Documents.Code.Tagging;
using Telerik.Windows.Documents.Code.Text;

namespace Telerik.Windows.Controls.CodeEditor.Tagging.Taggers
{
    public class SimpleToolTipTagger : TaggerBase<ToolTipTag>
    {
        private string searchWord;

        public SimpleToolTipTagger(ITextDocumentEditor editor)
            : base(editor)
        {
        }

        /// <summary>
        /// A null or empty word leaves no tags, because GetTags then yields nothing.
        /// </summary>
        public void UpdateSearchWord(string searchWord)
        {
            this.searchWord = searchWord;
            this.CallOnTagsChanged(this.Document.CurrentSnapshot.Span);
        }

        public override IEnumerable<TagSpan<ToolTipTag>> GetTags(NormalizedSnapshotSpanCollection spans)
        {
            if (string.IsNullOrEmpty(this.searchWord))
            {
                yield break;
            }

            var snapshot = this.Document.CurrentSnapshot;

            foreach (var textSpan in spans)
            {
                var text = textSpan.GetText();
                int index = text.IndexOf(this.searchWord);
                while (index != -1)
                {
                    // The match index is relative to the span's text, so the span's Start is added
                    // to get a document position.
                    var snapshotSpan = new TextSnapshotSpan(snapshot, new Span(textSpan.Start + index, this.searchWord.Length));
                    yield return new TagSpan<ToolTipTag>(snapshotSpan, new ToolTipTag("Sample tooltip " + this.searchWord));

                    // The next search begins after the end of the match, so matches never overlap:
                    // "aa" in "aaa" is found only at 0.
                    index = text.IndexOf(this.searchWord, index + this.searchWord.Length);
                }
            }
        }
    }
}
