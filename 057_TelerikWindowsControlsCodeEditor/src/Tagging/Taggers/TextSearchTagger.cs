/*
 * Highlights every occurrence of a search word in the requested document spans with the format key
 * given at construction. UpdateSearchWord replaces the word and reports the whole current snapshot
 * as changed, prompting the editor to request tags again through GetTags.
 */
namespace Telerik.Windows.Controls.CodeEditor.Tagging.Taggers
{
    using System;
    using System.Collections.Generic;
    using Telerik.Windows.Documents.Code.Editor;
    using Telerik.Windows.Documents.Code.Tagging;
    using Telerik.Windows.Documents.Code.Text;

    public class TextSearchTagger : TaggerBase<TextHighlightTag>
    {
        public static readonly ITextFormatDefinitionKey SearchFormatDefinition = new TextFormatDefinitionKey("SearchFormatting");
        public static readonly ITextFormatDefinitionKey SelectedWordFormatDefinition = new TextFormatDefinitionKey("SelectedWordFormatDefinition");
        private string searchWord;
        private ITextFormatDefinitionKey formatDefinitionKey;

        public TextSearchTagger(ITextDocumentEditor editor, ITextFormatDefinitionKey formatDefinitionKey)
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

        public override IEnumerable<TagSpan<TextHighlightTag>> GetTags(NormalizedSnapshotSpanCollection spans)
        {
            // With no word set the enumeration ends at once, which also rules out an empty word
            // that IndexOf would keep finding at the same offset.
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
                    // Offsets found in the span's text are relative, so the span start is added; a
                    // match at 4 in a span starting at 200 covers 204 onward.
                    TextSnapshotSpan tempSnapshotSpan = new TextSnapshotSpan(snapshot, new Span(snapshotSpan.Start + index, this.searchWord.Length));

                    yield return new TagSpan<TextHighlightTag>(tempSnapshotSpan, new TextHighlightTag(this.formatDefinitionKey));

                    index = text.IndexOf(this.searchWord, index + this.searchWord.Length);
                }
            }
        }
        #endregion
    }
}
