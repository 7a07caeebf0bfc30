/*
 * Checks that the folding tagger produces folds for multi-line brace blocks and #region blocks,
 * and rebuilds them when the document changes. Each test wraps a TextDocument in a minimal
 * ITextDocumentEditor that re-raises the document's TextContentChanged as DocumentContentChanged,
 * which is the only change signal the tagger receives. The tests then build a FoldingTagger on it
 * and query it across the whole current snapshot.
 */
using System;
using System.Linq;
using Telerik.Windows.Controls.CodeEditor.Implementation.Taggers;
using Telerik.Windows.Documents.Code.Editor;
using Telerik.Windows.Documents.Code.Tagging;
using Telerik.Windows.Documents.Code.Text;
using Xunit;

namespace Telerik.BlackDragon.Tests.CodeEditor
{
    public class FoldingTaggerTests
    {
        /// <summary>
        /// Offsets used below: "class A" ends at 7, "#region" starts at 14, "#endregion" ends at
        /// 67, and the last '}' is at 68, so the body fold is 7..69 and the region fold is 14..67.
        /// </summary>
        private const string Code =
            "class A\n" +
            "{\n" +
            "    #region Fields\n" +
            "    int x; void F() { }\n" +
            "    #endregion\n" +
            "}\n";

        [Fact]
        public void MultiLineBracesAndRegionsFoldAndEditsRebuildTheFoldings()
        {
            var editor = new DocumentEditor(new TextDocument(Code));
            var tagger = new FoldingTagger(editor);

            var tags = GetAllTags(editor, tagger);

            // The one-line "{ }" does not fold; the class body folds from the end of its header
            // line "class A", the region under its title up to the end of "#endregion".
            Assert.Equal(2, tags.Length);
            var body = tags.Single(t => t.Tag.Title == "...");
            // The body fold starts at the newline after the header, offset 7, so the header line
            // stays visible when folded.
            Assert.Equal("class A".Length, body.SnapshotSpan.Start);
            Assert.Equal(Code.LastIndexOf('}') + 1, body.SnapshotSpan.End);
            var region = tags.Single(t => t.Tag.Title == "Fields");
            Assert.Equal(Code.IndexOf("#region", StringComparison.Ordinal), region.SnapshotSpan.Start);
            Assert.Equal(Code.IndexOf("#endregion", StringComparison.Ordinal) + "#endregion".Length, region.SnapshotSpan.End);

            bool tagsChanged = false;
            // The handler is attached only after the first query, so the flag can be set only by
            // the edit below.
            tagger.TagsChanged += (s, e) => tagsChanged = true;
            // This deletes from the start of the "    #region" line (10) up to the closing "}\n"
            // (68), which leaves "class A\n{\n}\n". The braces are still on separate lines, so one
            // fold remains.
            editor.Document.Replace(Span.FromBounds(Code.IndexOf("    #region", StringComparison.Ordinal), Code.IndexOf("}\n", Code.IndexOf("#endregion", StringComparison.Ordinal), StringComparison.Ordinal)), string.Empty);

            Assert.True(tagsChanged);
            Assert.Single(GetAllTags(editor, tagger));
        }

        [Fact]
        public void ARegionOnTheLastLineWithoutATrailingNewLineFolds()
        {
            // The region starts at 7 and ends at the end of the text, with no newline after
            // "#endregion".
            const string text = "int x;\n#region Fields #endregion";
            var editor = new DocumentEditor(new TextDocument(text));
            var tagger = new FoldingTagger(editor);

            var region = Assert.Single(GetAllTags(editor, tagger));
            Assert.Equal(text.IndexOf("#region", StringComparison.Ordinal), region.SnapshotSpan.Start);
            Assert.Equal(text.Length, region.SnapshotSpan.End);
        }

        /// <summary>
        /// The snapshot is read again on each call, so a query made after an edit sees the edited
        /// text.
        /// </summary>
        private static TagSpan<FoldingRegionTag>[] GetAllTags(DocumentEditor editor, FoldingTagger tagger)
        {
            TextSnapshot snapshot = editor.Document.CurrentSnapshot;
            return tagger.GetTags(new TextSnapshotSpan(snapshot, snapshot.Span).ToNormalizedCollection()).ToArray();
        }

        /// <summary>
        /// The part of an editor a tagger sees: the document and its edits.
        /// </summary>
        private class DocumentEditor : ITextDocumentEditor
        {
            /// <summary>
            /// The handler is copied to a local before the null check, so an unsubscribe between
            /// the check and the call cannot null it. The TaggersRegistry starts empty.
            /// </summary>
            public DocumentEditor(TextDocument document)
            {
                this.Document = document;
                this.TaggersRegistry = new TaggersRegistry();
                document.TextContentChanged += (s, e) =>
                {
                    var handler = this.DocumentContentChanged;
                    if (handler != null)
                    {
                        handler(this, e);
                    }
                };
            }

            public event EventHandler<TextContentChangedEventArgs> DocumentContentChanged;

            public TextDocument Document { get; private set; }

            public TaggersRegistry TaggersRegistry { get; private set; }
        }
    }
}
