/*
 * Keeps the editor's code-folding regions in step with the text and with a folding tagger, and
 * answers which regions and lines are folded. A burst of tag changes starts a 300 ms timer, and
 * its tick merges the tagger's tags into the region set. Text edits shift or resize regions by
 * replaying the chain of text versions, and replacing the whole document clears every region. Work
 * between BeginUpdate and EndUpdate is batched: OnFoldingChanged does nothing while the counter is
 * above zero. When it reaches zero, it rebuilds the interval tree, drops the cached folded-line
 * map, moves the caret out of any folded region and notifies the editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using Telerik.Windows.Documents.Code.Core.CompressedList;
using Telerik.Windows.Documents.Code.Core.IntervalTree;
using Telerik.Windows.Documents.Code.Tagging;
using Telerik.Windows.Documents.Code.Text;
using Telerik.Windows.Documents.Code.Utilities;

namespace Telerik.Windows.Controls.CodeEditor.Folding
{
    public class FoldingManager
    {
        private readonly RadCodeEditor editor;
        /// <summary>
        /// Regions hash by span and line numbers, so a region has to leave this set before those
        /// values change and be added back afterwards.
        /// </summary>
        private readonly HashSet<FoldingRegion> foldingRegions;
        /// <summary>
        /// Index lookup built from foldingRegions by RebuildTree; it is replaced wholesale, and
        /// only refreshed for changes that are not pure fold toggles.
        /// </summary>
        private IntervalTree<FoldingRegion, int> intervalTree;
        /// <summary>
        /// Lazily built map of hidden line numbers; null means it must be rebuilt by GetFoldedLines
        /// on the next read.
        /// </summary>
        private CompressedList<bool> foldedLines;
        /// <summary>
        /// Visible first lines of folded regions, filled as a side effect of GetFoldedLines, so it
        /// is only as current as the last call to that method.
        /// </summary>
        private readonly Dictionary<int, FoldingRegion> firstLinesInFoldedRegion;
        /// <summary>
        /// Nesting depth of BeginUpdate calls; change handling is deferred until it returns to
        /// zero.
        /// </summary>
        private int beginUpdateCount;
        private readonly ITagger<FoldingRegionTag> foldingTagger;
        /// <summary>
        /// A burst of tag changes within the interval is handled by a single reconciliation when
        /// this timer fires.
        /// </summary>
        private readonly DispatcherTimer foldingTaggerTimer;

        public IEnumerable<FoldingRegion> FoldingRegions
        {
            get
            {
                return foldingRegions;
            }
        }

        public RadCodeEditor Editor
        {
            get
            {
                return this.editor;
            }
        }

        public bool IsUpdateInProgress
        {
            get
            {
                return this.beginUpdateCount > 0;
            }
        }

        internal FoldingManager(RadCodeEditor editor)
        {
            Guard.ThrowExceptionIfNull(editor, "editor");

            this.editor = editor;

            // Replacing the document drops all regions, while edits inside it reach the manager
            // through OnDocumentContentChanged.
            this.editor.DocumentChanged += this.Editor_DocumentChanged;

            this.intervalTree = new IntervalTree<FoldingRegion, int>();
            this.foldingRegions = new HashSet<FoldingRegion>();
            this.firstLinesInFoldedRegion = new Dictionary<int, FoldingRegion>();

            // Every caret move unfolds folded regions that contain the new index.
            this.editor.CaretPosition.PositionChanged += this.CaretPosition_PositionChanged;

            this.foldingTaggerTimer = new DispatcherTimer();
            this.foldingTaggerTimer.Interval = TimeSpan.FromMilliseconds(300);
            this.foldingTaggerTimer.Tick += this.FoldingTaggerTimer_Tick;

            this.foldingTagger = this.editor.TaggersRegistry.GetTagger<FoldingRegionTag>();
            this.foldingTagger.TagsChanged += this.FoldingTagger_TagsChanged;
        }

        private void FoldingTagger_TagsChanged(object sender, TagsChangedEventArgs e)
        {
            this.foldingTaggerTimer.Start();
        }

        private void FoldingTaggerTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first means one tick runs the reconciliation once, until the next tag
            // change starts the timer again.
            this.foldingTaggerTimer.Stop();
            this.OnFoldingTaggerTagsChanged();
        }

        private void Editor_DocumentChanged(object sender, EventArgs e)
        {
            this.ClearFoldings();
        }

        internal void OnDocumentContentChanged(TextContentChangedEventArgs e)
        {
            // The pre-edit version is passed so UpdateFoldings can replay every change from it up
            // to the newest version.
            this.UpdateFoldings(e.BeforeChangeVersion);
        }

        private void CaretPosition_PositionChanged(object sender, EventArgs e)
        {
            this.UnfoldAllRegionsContaningIndex(this.editor.CaretPosition.Index);
        }

        public void BeginUpdate()
        {
            ++this.beginUpdateCount;
        }

        public void EndUpdate()
        {
            // An EndUpdate without a matching BeginUpdate throws instead of driving the counter
            // negative.
            if (!this.IsUpdateInProgress)
            {
                throw new InvalidOperationException("There is no active update to end.");
            }

            --this.beginUpdateCount;
            // Called on every EndUpdate, but it acts only once the counter is back at zero, so
            // nested updates give a single refresh.
            this.OnFoldingChanged();
        }

        /// <summary>
        /// An existing region with an equal span is returned instead of adding a duplicate; only
        /// its folded state is set from isFolded, and its title stays as it was. That region
        /// reports a change through its IsFolded setter only if the state actually differs.
        /// </summary>
        public FoldingRegion CreateFolding(int start, int end, bool isFolded = false, string title = "...")
        {
            Span span = Span.FromBounds(start, end);
            FoldingRegion folding = null;

            foreach (FoldingRegion region in this.foldingRegions)
            {
                if (region.Span == span)
                {
                    folding = region;
                    folding.IsFolded = isFolded;
                    break;
                }
            }

            if (folding == null)
            {
                folding = new FoldingRegion(this, span, isFolded, title);
                this.foldingRegions.Add(folding);
                this.OnFoldingChanged();
            }

            return folding;
        }

        public void RemoveFolding(FoldingRegion foldingRegion)
        {
            this.foldingRegions.Remove(foldingRegion);

            // A folded region is unfolded so its setter raises the refresh; an unfolded one
            // triggers it directly, so either path raises one notification.
            if (foldingRegion.IsFolded)
            {
                foldingRegion.IsFolded = false;
            }
            else
            {
                this.OnFoldingChanged();
            }
        }

        public void ClearFoldings()
        {
            this.BeginUpdate();
            // Iterates a copy because RemoveFolding removes from foldingRegions, which cannot
            // change while enumerated; the update bracket turns the per-region notifications into
            // one.
            List<FoldingRegion> foldingRegionsBackup = new List<FoldingRegion>(this.foldingRegions);
            foreach (var region in foldingRegionsBackup)
            {
                this.RemoveFolding(region);
            }
            this.EndUpdate();
        }

        /// <summary>
        /// This is a lazy iterator, so the update check runs when enumeration starts, not at the
        /// call; tree intervals reach the end of a region's last line.
        /// </summary>
        public IEnumerable<FoldingRegion> GetFoldingsContainingIndex(int index)
        {
            this.EnsureNoUpdateIsInProgress();

            foreach (FoldingRegion region in this.intervalTree.Get(index))
            {
                yield return region;
            }
        }

        public IEnumerable<FoldingRegion> GetFoldingsContainingLine(int lineNumber)
        {
            this.EnsureNoUpdateIsInProgress();

            TextSnapshotLine line = this.editor.Document.CurrentSnapshot.GetLineFromLineNumber(lineNumber);
            // The line span includes its line break, so a region that starts or ends on that line
            // intersects it.
            return this.GetFoldingsIntersectingSpan(line.SpanIncludingLineBreak);
        }

        public IEnumerable<FoldingRegion> GetFoldingsIntersectingSpan(Span span)
        {
            this.EnsureNoUpdateIsInProgress();

            foreach (FoldingRegion region in this.intervalTree.Get(span.Start, span.End))
            {
                yield return region;
            }
        }

        /// <summary>
        /// Merges the regions with the tagger's current tags in one pass over both lists sorted by
        /// start, so a region keeps its object and folded state when a tag starts at its position.
        /// Example: regions starting at 10 and 50 against tags starting at 10 and 30: the region at
        /// 10 takes the first tag's length, a new region is created at 30, and the region at 50 is
        /// removed after the loop.
        /// </summary>
        private void OnFoldingTaggerTagsChanged()
        {
            this.BeginUpdate();

            List<FoldingRegion> oldFoldings = new List<FoldingRegion>(this.FoldingRegions);
            oldFoldings.Sort((a, b) => a.Span.Start.CompareTo(b.Span.Start));
            int nextOldFolding = 0;
            int lastStart = 0;
            List<TagSpan<FoldingRegionTag>> newTaggs = new List<TagSpan<FoldingRegionTag>>(
                this.foldingTagger.GetTags(new NormalizedSnapshotSpanCollection(
                    new TextSnapshotSpan(this.editor.Document.CurrentSnapshot, this.editor.Document.CurrentSnapshot.Span))));
            newTaggs.Sort((a, b) => a.SnapshotSpan.Start.CompareTo(b.SnapshotSpan.Start));

            FoldingRegion created;
            foreach (TagSpan<FoldingRegionTag> region in newTaggs)
            {
                if (region.SnapshotSpan.Start < lastStart)
                {
                    throw new InvalidOperationException("newFoldings must be sorted by Span.Start.");
                }
                lastStart = region.SnapshotSpan.Start;

                // Tags are visited in ascending start order, so an old region starting before the
                // current tag has no tag left to match and is removed.
                while (nextOldFolding < oldFoldings.Count && region.SnapshotSpan.Start > oldFoldings[nextOldFolding].Span.Start)
                {
                    this.RemoveFolding(oldFoldings[nextOldFolding]);
                    ++nextOldFolding;
                }

                created = null;
                if (nextOldFolding < oldFoldings.Count)
                {
                    if (region.SnapshotSpan.Start == oldFoldings[nextOldFolding].Span.Start)
                    {
                        created = oldFoldings[nextOldFolding];
                        ++nextOldFolding;
                        // Only the length comes from the tag; the start is equal by the check
                        // above and the folded state is kept.
                        this.UpdateFoldingRegion(created, new Span(created.Span.Start, region.SnapshotSpan.Length));
                    }
                }

                if (created == null)
                {
                    // New regions start in the tag's default folded state.
                    created = this.CreateFolding(region.SnapshotSpan.Start, region.SnapshotSpan.End, region.Tag.IsDefaultFolded);
                }

                // Title and tooltip are refreshed for reused and new regions alike.
                created.Title = region.Tag.Title;
                created.FoldedToolTipContent = region.Tag.FoldedToolTipContent;
            }

            // Old regions starting after the last tag have no match and are removed.
            for (; nextOldFolding < oldFoldings.Count; ++nextOldFolding)
            {
                this.RemoveFolding(oldFoldings[nextOldFolding]);
            }

            this.EndUpdate();
        }

        private CompressedList<bool> GetFoldedLines()
        {
            if (this.foldedLines != null)
            {
                return this.foldedLines;
            }

            var firstLines = new Dictionary<int, FoldingRegion>();
            // Covers line numbers 0 to LineCount - 1 of the snapshot current at build time.
            this.foldedLines = new CompressedList<bool>(0, this.editor.Document.CurrentSnapshot.LineCount - 1);
            foreach (var region in this.FoldingRegions)
            {
                if (region.IsFolded)
                {
                    // Two folded regions on the same first line keep the outermost, widest one.
                    FoldingRegion existing;
                    if (!firstLines.TryGetValue(region.FirstLineNumber, out existing) || existing.Span.Length < region.Span.Length)
                    {
                        firstLines[region.FirstLineNumber] = region;
                    }
                    var firstFoldedLine = region.FirstLineNumber + 1;
                    var lastFoldedLine = region.LastLineNumber;
                    // A region whose first and last lines coincide hides no line.
                    if (firstFoldedLine <= lastFoldedLine)
                    {
                        foldedLines.SetValue(firstFoldedLine, lastFoldedLine, true);
                    }
                }
            }

            this.firstLinesInFoldedRegion.Clear();
            foreach (var pair in firstLines)
            {
                // A first line inside another folded region is hidden, so it is not reported as
                // the visible first line of a fold.
                if (!this.foldedLines.GetValue(pair.Key))
                {
                    this.firstLinesInFoldedRegion.Add(pair.Key, pair.Value);
                }
            }

            return this.foldedLines;
        }

        private void InvalidateFoldedRegionsList()
        {
            this.foldedLines = null;
        }

        private void UpdateFoldings(TextVersion beforeChangeVersion)
        {
            this.BeginUpdate();

            // Changes are applied in order, because each change's positions refer to the text left
            // by the previous one.
            for (var version = beforeChangeVersion; version.Next != null; version = version.Next)
            {
                var change = version.ChangeToNextVersion;
                //The task with insert is trivial, since we purposely don't have any options for it that will extend or shrink a folding region.
                if (change.OldSpan.Length == 0)
                {
                    this.UpdateFoldingRegionsOnInsert(change);
                }
                else
                {
                    this.UpdateFoldingRegionsOnReplace(change);
                }
            }

            this.EndUpdate();
        }

        /// <summary>
        /// Handles a pure insertion, with change.NewSpan being the inserted text. A region that
        /// strictly contains the insertion point grows by the inserted length, and its last line
        /// moves by the line delta. A region starting at or after the point shifts right, so text
        /// at a region's End stays outside it. Example: for region [10,20), 5 characters inserted
        /// at 15 give [10,25), and inserted at 10 they give [15,25).
        /// </summary>
        private void UpdateFoldingRegionsOnInsert(TextChange change)
        {
            Span oldSpan = change.NewSpan;
            // Copied because UpdateFoldingRegion removes and re-adds each region in the set during
            // the loop.
            List<FoldingRegion> regionsCopy = new List<FoldingRegion>(this.foldingRegions);
            foreach (var region in regionsCopy)
            {
                if (region.Span.Start < oldSpan.Start && oldSpan.Start < region.Span.End)
                {
                    //insertion is in the middle of a folding region => the region would contain the insertion - we can handle this task
                    this.UpdateFoldingRegion(region, new Span(region.Span.Start, region.Span.Length + oldSpan.Length),
                      region.FirstLineNumber, region.LastLineNumber + change.LineCountDelta);
                }
                else if (region.Span.End > oldSpan.Start)
                {
                    //negative task - text was inserted before the folder region - need to shift the folding to the right
                    this.UpdateFoldingRegion(region, new Span(region.Span.Start + oldSpan.Length, region.Span.Length),
                      region.FirstLineNumber + change.LineCountDelta, region.LastLineNumber + change.LineCountDelta);
                }
            }
        }

        private void UpdateFoldingRegion(FoldingRegion region, Span foldingSpan)
        {
            this.UpdateFoldingRegionCore(region, () => region.Update(foldingSpan));
        }

        private void UpdateFoldingRegion(FoldingRegion region, Span foldingSpan, int firstLineNumber, int lastLineNumber)
        {
            this.UpdateFoldingRegionCore(region, () => region.Update(foldingSpan, firstLineNumber, lastLineNumber));
        }

        /// <summary>
        /// The region's hash depends on its span and line numbers, so it is removed before the
        /// change and re-added after; changed in place, it would sit in the wrong hash bucket and
        /// Remove could no longer find it.
        /// </summary>
        private void UpdateFoldingRegionCore(FoldingRegion region, Action updateAction)
        {
            foldingRegions.Remove(region);
            updateAction();
            foldingRegions.Add(region);
        }

        /// <summary>
        /// Handles a change that removes or replaces text, using Delta as new length minus old
        /// length. Overlapping regions are trimmed or resized case by case, and later ones shift by
        /// Delta. A region swallowed whole gets an empty span and is dropped at the end. Example:
        /// region [10,30) with [15,20) deleted becomes [10,25); with [5,12) replaced by two
        /// characters (Delta -5), it becomes [5,25).
        /// </summary>
        private void UpdateFoldingRegionsOnReplace(TextChange change)
        {
            // Regions are changed in place here, and Update recomputes their line numbers from the
            // current snapshot; the set is rehashed by the rebuild below.
            foreach (var region in foldingRegions)
            {
                if (region.Span.OverlapsWith(change.OldSpan))
                {
                    if (region.Span.Start <= change.OldSpan.Start)
                    {
                        if (region.Span.End >= change.OldSpan.End)
                        {
                            //the region extends over the change
                            region.Update(new Span(region.Span.Start,
                                region.Span.Length + change.Delta));
                        }
                        else
                        {
                            //the change strethes over the the end of the folding
                            region.Update(new Span(region.Span.Start,
                                change.OldSpan.Start - region.Span.Start));
                        }
                    }
                    else
                    {
                        if (change.OldSpan.End < region.Span.End)
                        {
                            //a deletion in the middle of the folding region
                            region.Update(Span.FromBounds(change.NewSpan.Start,
                                region.Span.End + change.Delta));
                        }
                        else
                        {
                            //the change is over the begin and end of the folding
                            region.Update(new Span(change.NewSpan.Start, 0));
                        }
                    }
                }
                else if (region.Span.Start >= change.NewSpan.Start)
                {
                    region.Update(new Span(region.Span.Start + change.Delta,
                        region.Span.Length));
                }
            }

            // Remove folding regions that disappeared after the change.
            // We have to collect them first because we cannot modify the foldingRegions while we are enumerating it
            List<FoldingRegion> removedFoldings = new List<FoldingRegion>(this.foldingRegions);
            // Re-adding also rehashes every region changed above; regions that became equal in
            // span and lines collapse into one.
            this.foldingRegions.Clear();
            foreach (FoldingRegion region in removedFoldings)
            {
                if (!region.Span.IsEmpty)
                {
                    this.foldingRegions.Add(region);
                }
            }
        }

        private void RebuildTree()
        {
            this.intervalTree = new IntervalTree<FoldingRegion, int>();
            foreach (var region in foldingRegions)
            {
                // Each interval runs from the region's start to the end of the line holding
                // Span.End, line break included, so index lookups also hit the rest of that last
                // line.
                TextSnapshotLine line = editor.Document.CurrentSnapshot.GetLineFromPosition(region.Span.End);

                this.intervalTree.AddInterval(region.Span.Start, line.SpanIncludingLineBreak.End, region);
            }
        }

        public void UnfoldAllRegionsContaningIndex(int index)
        {
            foreach (var region in this.GetFoldingsContainingIndex(index))
            {
                // The tree can return regions past Span.End, so the span is checked again. A caret
                // exactly at Start, where EnsureCaretIsNotInFoldedRegion places it, leaves the
                // region folded, while a caret at Span.End unfolds it.
                if (region.IsFolded && region.Span.Start < index && index <= region.Span.End)
                {
                    region.IsFolded = false;
                }
            }
        }

        /// <summary>
        /// Folded regions containing the index push the result outward: forward to the largest
        /// Span.End + 1, backward to the smallest Start; unfolded regions are ignored. Returns null
        /// when a forward target would pass the document length. Example: index 25 in folded region
        /// [10,30) gives 10 backward, and 31 forward if the document has at least 31 characters.
        /// </summary>
        internal int? FindNearestUnfoldedIndex(int index, bool isForwardMove)
        {
            var foldings = this.GetFoldingsContainingIndex(index);
            int nearestIndex = index;
            foreach (var region in foldings)
            {
                if (region.IsFolded)
                {
                    if (isForwardMove)
                    {
                        if (region.Span.End + 1 <= this.editor.Document.CurrentSnapshot.Length)
                        {
                            nearestIndex = Math.Max(nearestIndex, region.Span.End + 1);
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        nearestIndex = Math.Min(nearestIndex, region.Span.Start);
                    }
                }
            }

            return nearestIndex;
        }

        private void EnsureCaretIsNotInFoldedRegion()
        {
            // The backward search puts the caret at the start of the outermost folded region
            // containing it.
            var nearestIndex = this.FindNearestUnfoldedIndex(this.editor.CaretPosition.Index, false);
            if (nearestIndex.HasValue && nearestIndex.Value != this.editor.CaretPosition.Index)
            {
                this.editor.CaretPosition.MoveToIndex(nearestIndex.Value);
            }
        }

        private void EnsureNoUpdateIsInProgress()
        {
            if (this.IsUpdateInProgress)
            {
                throw new InvalidOperationException("Update is in progress!");
            }
        }

        /// <summary>
        /// Reads the dictionary as the last GetFoldedLines call left it, without rebuilding it.
        /// </summary>
        internal FoldingRegion GetTopmostFoldedRegionForLine(int lineNumber)
        {
            FoldingRegion topRegion = null;
            this.firstLinesInFoldedRegion.TryGetValue(lineNumber, out topRegion);

            return topRegion;
        }

        internal LineFoldingState GetLineFoldingState(int lineNumber)
        {
            this.EnsureNoUpdateIsInProgress();

            // Must run before the dictionary check below, because it refreshes
            // firstLinesInFoldedRegion.
            var foldedLines = this.GetFoldedLines();

            if (this.firstLinesInFoldedRegion.ContainsKey(lineNumber))
            {
                return LineFoldingState.FirstLineInFoldedRegion;
            }

            if (!foldedLines.GetValue(lineNumber))
            {
                return LineFoldingState.Unfolded;
            }

            return LineFoldingState.Folded;
        }

        /// <summary>
        /// Fold toggles leave spans unchanged, so they skip the tree rebuild, but the hidden-line
        /// map is always dropped because folded state shapes it.
        /// </summary>
        internal void OnFoldingChanged(bool isCollapseChange = false)
        {
            if (!this.IsUpdateInProgress)
            {
                if (!isCollapseChange)
                {
                    this.RebuildTree();
                }

                this.InvalidateFoldedRegionsList();
                // Runs after any tree rebuild, because it queries the tree.
                this.EnsureCaretIsNotInFoldedRegion();
                this.editor.DoOnFoldingChanged();
            }
        }
    }
}
