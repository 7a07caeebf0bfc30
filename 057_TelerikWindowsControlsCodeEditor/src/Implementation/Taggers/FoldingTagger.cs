using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Telerik.Windows.Documents.Code.Editor;
using Telerik.Windows.Documents.Code.Tagging;
using Telerik.Windows.Documents.Code.Text;
using Telerik.Windows.Documents.Code.Utilities;

namespace Telerik.Windows.Controls.CodeEditor.Implementation.Taggers
{
    /// <summary>
    /// Builds folding tags from matching braces and from #region/#endregion pairs over the whole
    /// text. Results are cached until the next content change.
    /// </summary>
    public class FoldingTagger : TaggerBase<FoldingRegionTag>
    {
        private static readonly char OpeningBrace = '{';
        private static readonly char ClosingBrace = '}';

        private bool areFoldingRegionsValid;
        private readonly List<TagSpan<FoldingRegionTag>> foldingRegionTags;

        public FoldingTagger(ITextDocumentEditor editor)
            : base(editor)
        {
            this.foldingRegionTags = new List<TagSpan<FoldingRegionTag>>();
            this.Editor.DocumentContentChanged += (s, e) =>
                                                      {
                                                          this.InvalidateFoldingRegions();
                                                      };
        }

        private void InvalidateFoldingRegions()
        {
            this.areFoldingRegionsValid = false;
            this.foldingRegionTags.Clear();
            TextSnapshot currentSnapshot = this.Document.CurrentSnapshot;
            // Raising TagsChanged here leads FoldingManager to resync through its debounce timer.
            this.CallOnTagsChanged(currentSnapshot.Span);
        }

        private void RebuildFoldedRegions()
        {
            TextSnapshot currentSnapshot = this.Document.CurrentSnapshot;
            string text = currentSnapshot.GetText();

            int currentLineStart = 0;
            var openBraces = new Stack<int>();

            // searching for braces
            for (int i = 0; i < text.Length; i++)
            {
                char currentChar = text[i];
                if (currentChar == OpeningBrace)
                {
                    // move backward to the first non white space character in the line (to fold the mathod truly from its header)
                    int lineStart = i;
                    // Walks back over whitespace before the brace, at most up to the end of the
                    // previous line, so a brace on its own line folds from the end of its header.
                    while (lineStart > 0 && Char.IsWhiteSpace(text[lineStart - 1]) && !LineBreak.IsLineBreak(text[lineStart]))
                    {
                        lineStart--;
                    }

                    openBraces.Push(lineStart);
                }
                else if (currentChar == ClosingBrace && openBraces.Count > 0)
                {
                    // we found matching braces that define new folding. The span is starts from the first nonwhitespace character before the opening brace and lasts until the closing brace.
                    int start = openBraces.Pop();
                    // Only pairs spanning more than one line make a folding. A brace pair closed
                    // on the line it opened on is skipped.
                    if (start < currentLineStart)
                    {
                        Span span = Span.FromBounds(start, i + 1);
                        string previewText = this.Document.CurrentSnapshot.GetText(span);
                        // add preview for the First top lines from the text in the folded region
                        previewText = TextUtility.GetTopLines(previewText, 20);
                        this.foldingRegionTags.Add(new TagSpan<FoldingRegionTag>(new TextSnapshotSpan(this.Document.CurrentSnapshot, span), new FoldingRegionTag("...", false, previewText)));
                    }
                }
                else if (currentChar == LineBreak.NewLine)
                {
                    // Only '\n' updates the line start. A '\r' alone is not counted as a new line
                    // here.
                    currentLineStart = i + 1;
                }
            }

            {
                // searching for #region blocks
                var regionStarts = new List<int>();
                // Plain substring matches, so they also match inside comments and strings.
                // "#endregion" does not contain "#region", so the two lists do not overlap.
                foreach (Match match in Regex.Matches(text, "#region"))
                {
                    regionStarts.Add(match.Index);
                }

                var regionEnds = new List<int>();
                foreach (Match match in Regex.Matches(text, "#endregion"))
                {
                    regionEnds.Add(match.Index);
                }

                int currentStart = 0, currentEnd = 0;
                var startBlocks = new Stack<int>();
                while (currentStart < regionStarts.Count || currentEnd < regionEnds.Count)
                {
                    // if we have a region start after the last ending => this is the start of the new region => Push it on stack and continue
                    if (currentStart < regionStarts.Count && (currentEnd >= regionEnds.Count || regionStarts[currentStart] < regionEnds[currentEnd]))
                    {
                        startBlocks.Push(regionStarts[currentStart]);
                        currentStart++;
                    }
                    //if there is no start at the same position as the end => it the end of last started region  => create a new Folding Region
                    else if (!(currentStart < regionStarts.Count && regionStarts[currentStart] == regionEnds[currentEnd]))
                    {
                        if (startBlocks.Count > 0)
                        {
                            var startBlock = startBlocks.Pop();
                            //we have a statrt block
                            int textStart = startBlock + "#region".Length;
                            // Skips spaces after "#region" on the same line. Past the end of the
                            // text the index throws.
                            while (Char.IsWhiteSpace(text[textStart]) && !LineBreak.IsLineBreak(text[textStart]))
                            {
                                textStart++;
                            }


                            string title = string.Empty;
                            // The title is the rest of the line.
                            while (textStart < text.Length && !LineBreak.IsLineBreak(text[textStart]))
                            {
                                title += text[textStart];
                                textStart++;
                            }

                            if (string.IsNullOrEmpty(title))
                            {
                                title = "#region";
                            }

                            // The span runs from the start of "#region" to the end of
                            // "#endregion", so the region text is fully covered.
                            Span span = Span.FromBounds(startBlock, regionEnds[currentEnd] + "#endregion".Length);

                            string previewText = this.Document.CurrentSnapshot.GetText(span);
                            // add preview for the First top lines from the text in the folded region
                            previewText = TextUtility.GetTopLines(previewText, 20);
                            this.foldingRegionTags.Add(new TagSpan<FoldingRegionTag>(
                                    new TextSnapshotSpan(this.Document.CurrentSnapshot, span),
                                    new FoldingRegionTag(title, false, previewText)));
                        }

                        // An #endregion with no open start is skipped.
                        currentEnd++;
                    }
                    else
                    {
                        //We have the same position => the region ended and after that directly a new one started
                        currentStart++;
                        currentEnd++;
                    }
                }
            }

            // Tags stay valid until the next DocumentContentChanged clears them.
            this.areFoldingRegionsValid = true;
        }

        public override IEnumerable<TagSpan<FoldingRegionTag>> GetTags(NormalizedSnapshotSpanCollection spans)
        {
            if (!this.areFoldingRegionsValid)
            {
                this.RebuildFoldedRegions();
            }

            foreach (var region in this.foldingRegionTags)
            {
                // Only tags overlapping the requested spans are returned. FoldingManager asks for
                // the whole snapshot.
                var normalizedFoldingSpan = new NormalizedSnapshotSpanCollection(region.SnapshotSpan);
                if (spans.IntersectsWith(normalizedFoldingSpan))
                {
                    yield return region;
                }
            }
        }
    }
}
