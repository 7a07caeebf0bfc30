/*
 * Groups the segments of one generated line and keeps two spans, each running from the first
 * segment to the last, as a quick filter before the segments are searched. The spans are rebuilt
 * on each AddSourceSegment from the first and last segments in insertion order, not from the
 * smallest and largest positions. Mapping picks the last segment that accepts the position and
 * lets that segment translate it by offset.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using System.Linq;
    using System.Collections.Generic;
    using System;

    public class SourceMapLine
    {
        private readonly List<SourceMapSegment> sourceSegments;

        public SourceMapLine()
        {
            this.OriginalSpan = new SourceSpan();
            this.GeneratedSpan = new SourceSpan();
            this.sourceSegments = new List<SourceMapSegment>();
        }

        public SourceSpan OriginalSpan { get; private set; }

        public SourceSpan GeneratedSpan { get; private set; }

        public void AddSourceSegment(SourceMapSegment sourceSegment)
        {
            this.sourceSegments.Add(sourceSegment);
            SourceMapSegment first = this.sourceSegments.First();
            SourceMapSegment last = this.sourceSegments.Last();
            // Type for each span comes from the first segment; with original positions that move
            // backwards, the end can come before the start.
            this.OriginalSpan = new SourceSpan(first.OriginalPosition, last.OriginalPosition, first.OriginalPosition.Type);
            this.GeneratedSpan = new SourceSpan(first.GeneratedPosition, last.GeneratedPosition, first.GeneratedPosition.Type);
        }

        public bool CanMapGeneratedToOriginalSource(SourcePosition generatedPosition)
        {
            // For lines built by ParseSourceMap all segments share one generated line, so this
            // reduces to the same line with the column at or after the first segment's column.
            // Example: first segment at column 4: column 10 passes, column 3 fails.
            return (generatedPosition.Type == this.GeneratedSpan.StartPosition.Type)
                && (generatedPosition.Line >= this.GeneratedSpan.StartPosition.Line)
                && (generatedPosition.Column >= this.GeneratedSpan.StartPosition.Column)
                && (generatedPosition.Type == this.GeneratedSpan.EndPosition.Type)
                && (generatedPosition.Line <= this.GeneratedSpan.EndPosition.Line);
        }

        public bool CanMapOriginalToGeneratedSource(SourcePosition originalPosition)
        {
            // Original spans can cover several lines, yet the column is compared only with the
            // start. Example: span (2,5) to (4,1): (3,7) passes, (3,2) fails, (4,9) passes.
            return (originalPosition.Type == this.OriginalSpan.StartPosition.Type)
                && (originalPosition.Line >= this.OriginalSpan.StartPosition.Line)
                && (originalPosition.Column >= this.OriginalSpan.StartPosition.Column)
                && (originalPosition.Type == this.OriginalSpan.EndPosition.Type)
                && (originalPosition.Line <= this.OriginalSpan.EndPosition.Line);
        }

        public bool TryMapGeneratedToOriginalSource(SourcePosition generatedPosition, out SourcePosition originalPosition)
        {
            // When segments were added in increasing generated column, the last one that accepts
            // the position is the closest segment at or before its column.
            SourceMapSegment updatedSourceSegment = this.sourceSegments.FindLast(sourceSegment => sourceSegment.CanMapGeneratedToOriginalSource(generatedPosition));
            if (updatedSourceSegment != null)
            {
                return updatedSourceSegment.TryMapGeneratedToOriginalSource(generatedPosition, out originalPosition);
            }

            originalPosition = null;
            return false;
        }

        public bool TryMapOriginalToGeneratedSource(SourcePosition originalPosition, out SourcePosition generatedPosition)
        {
            // Several segments can share an original line; the last added one whose column is at
            // or before the position wins, which need not be the closest one.
            SourceMapSegment updatedSourceSegment = this.sourceSegments.FindLast(sourceSegment => sourceSegment.CanMapOriginalToGeneratedSource(originalPosition));
            if (updatedSourceSegment != null)
            {
                return updatedSourceSegment.TryMapOriginalToGeneratedSource(originalPosition, out generatedPosition);
            }

            generatedPosition = null;
            return false;
        }
    }
}
