/*
 * Underlines each occurrence of a search word in the requested spans of the editor's document,
 * using the format key given at construction. UpdateSearchWord stores the word and raises a
 * tags-changed notification over the whole current snapshot so the editor asks for tags again;
 * GetTags then scans the text of each requested span.
 */
namespace Telerik.Windows.Controls.CodeEditor.Tagging.Taggers
{
    using System;
    using System.Collections.Generic;
    using Telerik.Windows.Documents.Code.Tagging;
    using Telerik.Windows.Documents.Code.Text;

    public class SimpleUnderlineTagger : TaggerBase<UnderlineTag>
    {
        public static readonly ITextFormatDefinitionKey ErrorUnderlineDefinition = new TextFormatDefinitionKey("ErrorUnderlineDefinition");
        public static readonly ITextFormatDefinitionKey WarningUnderlineDefinition = new TextFormatDefinitionKey("WarningUnderlineDefinition");
        private string searchWord;
        private ITextFormatDefinitionKey formatDefinitionKey;

        public SimpleUnderlineTagger(RadCodeEditor editor, ITextFormatDefinitionKey formatDefinitionKey)
            : base(editor)
        {
            this.formatDefinitionKey = formatDefinitionKey;
        }

        public void UpdateSearchWord(string searchWord)
        {
            this.searchWord = searchWord;
            this.CallOnTagsChanged(this.Document.CurrentSnapshot.Span);
        }

        #region TaggerBase

        public override IEnumerable<TagSpan<UnderlineTag>> GetTags(NormalizedSnapshotSpanCollection spans)
        {
            // A null or empty word yields no tags, which also keeps out an empty word that IndexOf
            // would find at the same offset without advancing.
            if (string.IsNullOrEmpty(this.searchWord))
            {
                yield break;
            }

            var snapshot = this.Document.CurrentSnapshot;

            foreach (TextSnapshotSpan snapshotSpan in spans)
            {
                string text = snapshotSpan.GetText();

                int index = text.IndexOf(this.searchWord);

                while (index != -1)
                {
                    TextSnapshotSpan tempSnapshotSpan = new TextSnapshotSpan(snapshot, new Span(snapshotSpan.Start + index, this.searchWord.Length));

                    yield return new TagSpan<UnderlineTag>(tempSnapshotSpan, new UnderlineTag(this.formatDefinitionKey));

                    // Searching resumes after the match, so matches never overlap: "aa" in "aaaa"
                    // gives offsets 0 and 2, not 1.
                    index = text.IndexOf(this.searchWord, index + this.searchWord.Length);
                }
            }
        }
        #endregion
    }
}
