/*
 * Keeps per-line UI elements for a tag-driven layer. It builds elements only for visible lines
 * that have nothing cached, and reuses them across updates until the line becomes stale. Each
 * UpdateUIOverride call first tears down cached lines that fail IsUIElementValid and returns their
 * elements to the pool. It then recomputes the horizontal column window, and for every visible
 * line either builds elements from the tagger's tags or takes them from the cache, then arranges
 * them. Tags are flattened by z-index so overlapping tags yield non-overlapping elements, and each
 * element's snapshot span is recorded so later arrangement can translate it to the current
 * snapshot. Derived layers supply the element for each tag part through GetLinePartUIElement and
 * may override how parts are positioned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.CodeEditor.Layout;
using Telerik.Windows.Documents.Code.Tagging;
using Telerik.Windows.Documents.Code.Text;

namespace Telerik.Windows.Controls.CodeEditor.UI.Layers
{
    /// <summary>
    /// Line based UI layer that updates all visible lines.
    /// </summary>
    public abstract class LineBasedUILayer<TTag> : TagBasedUILayer<TTag>
        where TTag : ITag
    {
        /// <summary>
        /// Gets the horizontal virtualization step in term of column number.
        /// </summary>
        /// <example>If the step is 100, the editor will not update the UI when you scroll the horizontal bar by 99 columns.</example>
        private static readonly int HorizontalVirtualizationStep = 100;

        /// <summary>
        /// Line boxes whose LayoutInvalidated event fired since their elements were built;
        /// IsUIElementValid treats membership as a reason to rebuild the line.
        /// </summary>
        private readonly HashSet<TextLineSpanLayoutBox> lineBoxesWithInvalidatedLayout;
        /// <summary>
        /// Elements currently added to Container for each line box; a line found here is reused
        /// rather than rebuilt, and every key is subscribed to its box's LayoutInvalidated event.
        /// </summary>
        private readonly Dictionary<TextLineSpanLayoutBox, IEnumerable<FrameworkElement>> visibleLinesUIElementsCache;
        /// <summary>
        /// Gets the UI element to snapshot span cache. It helps to remember the snapshot used to update the UI element.
        /// </summary>
        protected readonly Dictionary<FrameworkElement, TextSnapshotSpan> uiElementToSnapshotSpanCache;

        /// <summary>
        /// Column window the cached elements were built for, snapped to multiples of
        /// HorizontalVirtualizationStep by UpdateFirstLastColumnNumberCache; both values are zero
        /// until the first update.
        /// </summary>
        private int fistVisibleColumnNumberChache;
        private int lastVisibleColumnNumberChache;

        /// <summary>
        /// Initializes a new instance of the <see cref="LineBasedUILayer&lt;TTag&gt;"/> class.
        /// </summary>
        public LineBasedUILayer()
        {
            this.lineBoxesWithInvalidatedLayout = new HashSet<TextLineSpanLayoutBox>();
            this.visibleLinesUIElementsCache = new Dictionary<TextLineSpanLayoutBox, IEnumerable<FrameworkElement>>();
            this.uiElementToSnapshotSpanCache = new Dictionary<FrameworkElement, TextSnapshotSpan>();
        }

        private void LineLayoutBox_LayoutInvalidated(object sender, EventArgs e)
        {
            // The direct cast holds because this handler is attached only to TextLineSpanLayoutBox
            // instances, in AddUIElementsForLineBox.
            TextLineSpanLayoutBox lineLayoutBox = (TextLineSpanLayoutBox)sender;
            // Only marks the line; its elements are dropped by the removal pass of the next
            // UpdateUIOverride call, and repeated invalidations collapse into one HashSet entry.
            this.lineBoxesWithInvalidatedLayout.Add(lineLayoutBox);
        }

        private void AddUIElementsForLineBox(TextLineSpanLayoutBox lineLayoutBox, IEnumerable<FrameworkElement> lineUIElements)
        {
            foreach (FrameworkElement uiElement in lineUIElements)
            {
                this.Container.Children.Add(uiElement);
            }

            // Dictionary.Add throws for a box that is already cached, so UpdateUIOverride checks
            // ContainsKey first; this subscription is paired with the unsubscription in
            // RemoveUIElementsForLineBox.
            this.visibleLinesUIElementsCache.Add(lineLayoutBox, lineUIElements);
            lineLayoutBox.LayoutInvalidated += this.LineLayoutBox_LayoutInvalidated;
        }

        private bool IsUIElementValid(TextLineSpanLayoutBox lineLayoutBox, UIUpdateContext updateContext, TextSnapshotSpan changedSnapshotSpan)
        {
            // Elements survive only if the line is neither invalidated nor removed, is still
            // inside the visible line range, and the viewport's columns stay within the window
            // cached by the previous update. With a cached window of 200 to 400, a first visible
            // column from 200 to 299 and a last visible column from 301 to 399 keep the line;
            // scrolling until the first column reaches 300 discards it.
            if (this.lineBoxesWithInvalidatedLayout.Contains(lineLayoutBox) == false
                && lineLayoutBox.IsRemoved == false
                && updateContext.FirstVisibleColumnNumber >= this.fistVisibleColumnNumberChache
                && updateContext.FirstVisibleColumnNumber < this.fistVisibleColumnNumberChache + HorizontalVirtualizationStep
                && updateContext.LastVisibleColumnNumber > this.lastVisibleColumnNumberChache - HorizontalVirtualizationStep
                && updateContext.LastVisibleColumnNumber < this.lastVisibleColumnNumberChache
                && lineLayoutBox.ParentLineBox.LineNumber >= updateContext.FirstVisibleLineNumber
                && lineLayoutBox.ParentLineBox.LineNumber <= updateContext.LastVisibleLineNumber)
            {
                // A null changed span keeps the line when every other condition holds; otherwise
                // only lines whose span overlaps the changed span are rebuilt.
                if (changedSnapshotSpan == null)
                {
                    return true;
                }

                return changedSnapshotSpan.Span.IntersectsWith(lineLayoutBox.Span) == false;
            }

            return false;
        }


        private void RemoveUIElementsForLineBox(TextLineSpanLayoutBox lineLayoutBox)
        {
            // The indexer throws for an uncached box, so this method is called only with keys of
            // visibleLinesUIElementsCache.
            foreach (FrameworkElement uiElement in this.visibleLinesUIElementsCache[lineLayoutBox])
            {
                // The snapshot-span entry is removed before the element goes back to the pool, so
                // GetLineUIElements can register the reused element again without a duplicate-key
                // error.
                this.uiElementToSnapshotSpanCache.Remove(uiElement);
                this.Container.Children.Remove(uiElement);

                this.AddElementToPool(uiElement);
            }

            this.visibleLinesUIElementsCache.Remove(lineLayoutBox);
            if (this.lineBoxesWithInvalidatedLayout.Contains(lineLayoutBox))
            {
                this.lineBoxesWithInvalidatedLayout.Remove(lineLayoutBox);
            }

            // Unsubscribing keeps a line that is no longer cached from being marked as invalidated
            // again.
            lineLayoutBox.LayoutInvalidated -= this.LineLayoutBox_LayoutInvalidated;
        }

        private void RemoveInvalidUIElements(UIUpdateContext updateContext, TextSnapshotSpan changedSnapshotSpan)
        {
            // Keys are copied first because RemoveUIElementsForLineBox removes dictionary entries,
            // and changing a Dictionary while enumerating it throws.
            var cachedLineLayoutBoxes = new List<TextLineSpanLayoutBox>(this.visibleLinesUIElementsCache.Keys);

            foreach (TextLineSpanLayoutBox lineLayoutBox in cachedLineLayoutBoxes)
            {
                if (this.IsUIElementValid(lineLayoutBox, updateContext, changedSnapshotSpan) == false)
                {
                    this.RemoveUIElementsForLineBox(lineLayoutBox);
                }
            }
        }

        /// <summary>
        /// Called when the text format definitions register is changed.
        /// </summary>
        protected override void OnTextFormatDefinitionsRegistryChanged()
        {
            // Every cached line is discarded, so the next update rebuilds all visible lines with
            // the new format definitions; keys are copied for the same reason as in
            // RemoveInvalidUIElements.
            var cachedLineLayoutBoxes = new List<TextLineSpanLayoutBox>(this.visibleLinesUIElementsCache.Keys);

            foreach (TextLineSpanLayoutBox lineLayoutBox in cachedLineLayoutBoxes)
            {
                this.RemoveUIElementsForLineBox(lineLayoutBox);
            }
        }

        private void UpdateFirstLastColumnNumberCache(UIUpdateContext updateContext)
        {
            // Rounds down to a multiple of the step: a first visible column of 250 gives 200.
            this.fistVisibleColumnNumberChache = 
                HorizontalVirtualizationStep * (updateContext.FirstVisibleColumnNumber / HorizontalVirtualizationStep);
            // Rounds up past the next multiple: a last visible column of 330 gives 400, and 300
            // also gives 400, so the window always reaches beyond the last visible column.
            this.lastVisibleColumnNumberChache = 
                HorizontalVirtualizationStep * (updateContext.LastVisibleColumnNumber / HorizontalVirtualizationStep + 1);
        }

        /// <summary>
        /// Updates the UI.
        /// </summary>
        /// <param name="updateContext">The UI update context.</param>
        /// <param name="changedSnapshotSpan">The changed snapshot span. If this parameter is null, the entire UI update must be reevaluated.</param>
        protected override void UpdateUIOverride(UIUpdateContext updateContext, TextSnapshotSpan changedSnapshotSpan)
        {
            // Removal runs before the column cache is refreshed, so IsUIElementValid compares the
            // viewport with the window the existing elements were built for.
            this.RemoveInvalidUIElements(updateContext, changedSnapshotSpan);

            this.UpdateFirstLastColumnNumberCache(updateContext);

            foreach (TextLineSpanLayoutBox currentLineLayoutBox in updateContext.VisibleLines)
            {
                IEnumerable<FrameworkElement> lineUIElements;

                if (this.visibleLinesUIElementsCache.ContainsKey(currentLineLayoutBox) == false)
                {
                    Span lineSpan = currentLineLayoutBox.Span;
                    // Tags are requested only for the cached column window, clamped to the line
                    // end. A line spanning 1000 to 1250 with window 200 to 400 gives 1200 to 1250;
                    // a line spanning 1000 to 1150 gives an empty span at 1150.
                    Span currentUpdateLineSpan = Span.FromBounds(
                        Math.Min(lineSpan.Start + this.fistVisibleColumnNumberChache,
                                  currentLineLayoutBox.Span.End),
                        Math.Min(currentLineLayoutBox.Span.Start + this.lastVisibleColumnNumberChache,
                                  currentLineLayoutBox.Span.End));

                    TextSnapshotSpan currentUpdateLineSnapshotSpan = new TextSnapshotSpan(updateContext.Document.CurrentSnapshot, currentUpdateLineSpan);
                    var tags = this.Tagger.GetTags(currentUpdateLineSnapshotSpan.ToNormalizedCollection());

                    // GetLineUIElements registers each element's snapshot span, which
                    // ArrangeLineUIElements then reads for every element.
                    lineUIElements = this.GetLineUIElements(currentUpdateLineSpan, tags, updateContext);
                    this.AddUIElementsForLineBox(currentLineLayoutBox, lineUIElements);
                }
                else
                {
                    lineUIElements = this.visibleLinesUIElementsCache[currentLineLayoutBox];
                }

                // Cached lines are arranged too, so existing elements are repositioned on every
                // update without being recreated.
                this.ArrangeLineUIElements(lineUIElements, updateContext);
            }
        }

        /// <summary>
        /// Normalizes tag spans by text format definition priority. It removes others tags intersections, when a tag has a higher priority.
        /// </summary>
        /// <param name="currentLineSpan">Current line span.</param>
        /// <param name="tags">Tags.</param>
        /// <param name="updateContext">The update context.</param>
        /// <returns>A list of tag spans without tag intersections.</returns>
        protected static IEnumerable<TagSpan<TTag>> NormalizeByTextFormatDefinitionPriority(
            Span currentLineSpan, IEnumerable<TagSpan<TTag>> tags, UIUpdateContext updateContext)
        {
            // Each tag is clipped to the line span; Value is read without a check, so the method
            // relies on every tag overlapping currentLineSpan.
            List<TagSpan<TTag>> normalizedTags = new List<TagSpan<TTag>>();
            foreach (TagSpan<TTag> tagSpan in tags)
            {
                var currentTagSpan = tagSpan.SnapshotSpan.Span.Intersection(currentLineSpan).Value;
                normalizedTags.Add(new TagSpan<TTag>(new TextSnapshotSpan(tagSpan.SnapshotSpan.Snapshot, currentTagSpan), tagSpan.Tag));
            }

            // Zero or one tag cannot overlap anything, so the clipped list is returned without
            // sorting.
            if (normalizedTags.Count <= 1)
            {
                return normalizedTags;
            }

            // Highest z-index first; among equal z-indexes the tag that starts later comes first.
            // Tags are placed in this order, so a tag keeps its span except where tags placed
            // before it already cover it.
            normalizedTags.Sort((s1, s2) =>
            {
                int s1Priority = updateContext.Editor.TextFormatDefinitions.GetTagZIndex(s1.Tag);
                int s2Priority = updateContext.Editor.TextFormatDefinitions.GetTagZIndex(s2.Tag);
                if (s1Priority == s2Priority)
                {
                    return s2.SnapshotSpan.Start.CompareTo(s1.SnapshotSpan.Start);
                }

                return s2Priority.CompareTo(s1Priority);
            });

            // Holds placed pieces sorted by start and never overlapping. For example, with A at 10
            // to 20 already placed, a lower-priority B at 5 to 25 yields 5 to 10 inserted before A
            // and 20 to 25 appended, giving B, A, B.
            LinkedList<TagSpan<TTag>> linkedNormalizedTagSpans = new LinkedList<TagSpan<TTag>>();
            Span currentIntersectedTagSpan;

            foreach (TagSpan<TTag> tagSpan in normalizedTags)
            {
                currentIntersectedTagSpan = tagSpan.SnapshotSpan.Span;

                // The walk stops as soon as nothing of the current tag is left.
                for (LinkedListNode<TagSpan<TTag>> currentNode = linkedNormalizedTagSpans.First;
                    currentNode != null && currentIntersectedTagSpan != Span.Empty;
                    currentNode = currentNode.Next)
                {
                    Span intersectedTagSpan = currentNode.Value.SnapshotSpan.Span;
                    if (intersectedTagSpan.IntersectsWith(currentIntersectedTagSpan))
                    {
                        // The tag starts before the placed piece: its head before the piece is
                        // kept, and its tail continues past the piece's end or vanishes if the
                        // piece covers its end.
                        if (currentIntersectedTagSpan.Start < intersectedTagSpan.Start)
                        {
                            var beforeSpan = Span.FromBounds(currentIntersectedTagSpan.Start, intersectedTagSpan.Start);
                            if (currentIntersectedTagSpan.End <= intersectedTagSpan.End)
                            {
                                currentIntersectedTagSpan = Span.Empty;
                            }
                            else
                            {
                                currentIntersectedTagSpan = Span.FromBounds(intersectedTagSpan.End, currentIntersectedTagSpan.End);
                            }

                            if (beforeSpan.IsEmpty == false)
                            {
                                linkedNormalizedTagSpans.AddBefore(currentNode,
                                    new TagSpan<TTag>(
                                        new TextSnapshotSpan(tagSpan.SnapshotSpan.Snapshot, beforeSpan), tagSpan.Tag));
                            }
                        }
                        else
                        {
                            // The tag starts inside the placed piece, so the covered head is cut
                            // away and only what lies past the piece's end survives.
                            if (currentIntersectedTagSpan.End > intersectedTagSpan.End)
                            {
                                currentIntersectedTagSpan = Span.FromBounds(intersectedTagSpan.End, currentIntersectedTagSpan.End);
                            }
                            else
                            {
                                currentIntersectedTagSpan = Span.Empty;
                            }
                        }
                    }
                    else
                    {
                        // The tag lies wholly before this piece without touching it, so it is
                        // inserted here and the walk ends; a tag lying after the piece keeps
                        // walking.
                        if (currentIntersectedTagSpan.Start < intersectedTagSpan.Start)
                        {
                            linkedNormalizedTagSpans.AddBefore(currentNode,
                                new TagSpan<TTag>(
                                    new TextSnapshotSpan(tagSpan.SnapshotSpan.Snapshot, currentIntersectedTagSpan), tagSpan.Tag));
                            currentIntersectedTagSpan = Span.Empty;
                            break;
                        }
                    }
                }

                // Whatever remains lies after every placed piece, so appending keeps the list
                // sorted by start.
                if (currentIntersectedTagSpan.IsEmpty == false)
                {
                    linkedNormalizedTagSpans.AddLast(
                        new TagSpan<TTag>(
                            new TextSnapshotSpan(tagSpan.SnapshotSpan.Snapshot, currentIntersectedTagSpan), tagSpan.Tag));

                    currentIntersectedTagSpan = Span.Empty;
                }
            }

            return linkedNormalizedTagSpans;
        }

        /// <summary>
        /// Gets the UI elements representing the specified line span.
        /// </summary>
        /// <param name="currentLineSpan">The line span to get UI elements for.</param>
        /// <param name="tags">The available tags that can be used for rendering.</param>
        /// <param name="updateContext">The UI update context.</param>
        /// <returns>A list containing the UI elements.</returns>
        protected virtual IEnumerable<FrameworkElement> GetLineUIElements(Span currentLineSpan, IEnumerable<TagSpan<TTag>> tags, UIUpdateContext updateContext)
        {
            List<FrameworkElement> localCollection = new List<FrameworkElement>();

            tags = NormalizeByTextFormatDefinitionPriority(currentLineSpan, tags, updateContext);

            foreach (TagSpan<TTag> tagSpan in tags)
            {
                Span localSpan = tagSpan.SnapshotSpan.Span;

                if (localSpan.IsEmpty)
                {
                    continue;
                }

                FrameworkElement element = this.GetLinePartUIElement(tagSpan.Tag, localSpan, updateContext);

                // A null element, as TextToolTipUILayer returns for a tag without content, adds
                // nothing for that part.
                if (element != null)
                {
                    localCollection.Add(element);
                    // Records the snapshot and span the element was built for;
                    // ArrangeLineUIElements translates it once the document moves to a newer
                    // snapshot.
                    this.uiElementToSnapshotSpanCache.Add(
                        element,
                        new TextSnapshotSpan(tagSpan.SnapshotSpan.Snapshot, localSpan));
                }
            }

            return localCollection;
        }

        private void ArrangeLineUIElements(IEnumerable<FrameworkElement> lineUIElements, UIUpdateContext updateContext)
        {
            foreach (FrameworkElement uiElement in lineUIElements)
            {
                TextSnapshotSpan cachedSnapshotSpan = this.uiElementToSnapshotSpanCache[uiElement];
                Span currentSpan = cachedSnapshotSpan.Span;

                // Only elements built on an older snapshot need translation; otherwise the cached
                // span is used as it is.
                if (cachedSnapshotSpan.Snapshot != updateContext.Document.CurrentSnapshot)
                {
                    TextSnapshotSpan translatedSpan = cachedSnapshotSpan.TranslateTo(updateContext.Document.CurrentSnapshot, SpanAnchoringMode.InclusiveExclusive);

                    // this check is absolutely mandatory. we got a bad case, where the "translatedSpan.Span" start percisely where "cachedSnapshotSpan.Span" ends
                    // so it can, or can't expend while translation
                    if (translatedSpan.Snapshot.Version.VersionNumber > cachedSnapshotSpan.Snapshot.Version.VersionNumber)
                    {
                        // The cache is replaced only by a translation onto a later version;
                        // otherwise the translated span serves this pass alone.
                        this.uiElementToSnapshotSpanCache[uiElement] = translatedSpan;
                    }

                    currentSpan = translatedSpan.Span;
                }

                this.ArrangeLinePartUIElement(uiElement, currentSpan, updateContext);
            }
        }

        /// <summary>
        /// Arranges the specified line part UI element.
        /// </summary>
        /// <param name="uiElement">The UI element to arrange.</param>
        /// <param name="span">The span represented by the UI element.</param>
        /// <param name="updateContext">The update context.</param>
        protected virtual void ArrangeLinePartUIElement(FrameworkElement uiElement, Span span, UIUpdateContext updateContext)
        {
            // Only the top-left corner is set, via the Canvas attached properties; element size is
            // left to GetLinePartUIElement, which in the derived layers here uses the same
            // bounding rectangle.
            var bounding = updateContext.Editor.EditorLayout.GetLinePartBoundingRectangle(span, false);
            Canvas.SetLeft(uiElement, bounding.Left);
            Canvas.SetTop(uiElement, bounding.Top);
        }

        /// <summary>
        /// Gets an element that can be used to represent the 
        /// specified span.
        /// </summary>
        /// <param name="tag">The tag to represent.</param>
        /// <param name="span">The span to represent.</param>
        /// <param name="updateContext">The update context.</param>
        /// <returns>A UIElement object that represents the specified span.</returns>
        protected abstract FrameworkElement GetLinePartUIElement(TTag tag, Span span, UIUpdateContext updateContext);

        /// <summary>
        /// Clears this layer.
        /// </summary>
        public override void Clear()
        {
            // Empties the invalidation, per-line and snapshot-span caches before base.Clear runs.
            this.lineBoxesWithInvalidatedLayout.Clear();
            this.visibleLinesUIElementsCache.Clear();
            this.uiElementToSnapshotSpanCache.Clear();
            base.Clear();
        }
    }
}
