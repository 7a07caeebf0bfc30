/*
 * Links one point of the generated file to one point of the original and translates nearby
 * positions by shifting them by the same offsets. A segment accepts a position only on its own
 * line, of the same position type, at or after its column. The Try methods check this first;
 * otherwise they return false with a null result.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    using System;

    public class SourceMapSegment
    {
        public SourceMapSegment(SourcePosition originalPosition, SourcePosition generatedPosition)
        {
            this.OriginalPosition = originalPosition;
            this.GeneratedPosition = generatedPosition;
        }

        public SourcePosition OriginalPosition { get; private set; }

        public SourcePosition GeneratedPosition { get; private set; }

        public bool CanMapGeneratedToOriginalSource(SourcePosition generatedPosition)
        {
            // The column need not match exactly: any later column on the line is accepted, and the
            // enclosing SourceMapLine picks the last such segment.
            return (generatedPosition.Type == this.GeneratedPosition.Type)
                && (generatedPosition.Line == this.GeneratedPosition.Line)
                && (generatedPosition.Column >= this.GeneratedPosition.Column);
        }

        public bool CanMapOriginalToGeneratedSource(SourcePosition originalPosition)
        {
            return (originalPosition.Type == this.OriginalPosition.Type)
                && (originalPosition.Line == this.OriginalPosition.Line)
                && (originalPosition.Column >= this.OriginalPosition.Column);
        }

        public bool TryMapGeneratedToOriginalSource(SourcePosition generatedPosition, out SourcePosition originalPosition)
        {
            if (this.CanMapGeneratedToOriginalSource(generatedPosition))
            {
                originalPosition = this.MapGeneratedToOriginalSource(generatedPosition);
                return true;
            }

            originalPosition = null;
            return false;
        }

        public bool TryMapOriginalToGeneratedSource(SourcePosition originalPosition, out SourcePosition generatedPosition)
        {
            if (this.CanMapOriginalToGeneratedSource(originalPosition))
            {
                generatedPosition = this.MapOriginalToGeneratedSource(originalPosition);
                return true;
            }

            generatedPosition = null;
            return false;
        }

        private SourcePosition MapGeneratedToOriginalSource(SourcePosition generatedPosition)
        {
            // Both line and column offsets carry over. Example: for a segment with generated
            // (0,10) and original (5,2), generated (0,14) maps to (0-0+5, 14-10+2) = (5,6); the
            // result keeps the input's Type.
            return new SourcePosition(
                generatedPosition.Line - this.GeneratedPosition.Line + this.OriginalPosition.Line,
                generatedPosition.Column - this.GeneratedPosition.Column + this.OriginalPosition.Column,
                generatedPosition.Type);
        }

        private SourcePosition MapOriginalToGeneratedSource(SourcePosition originalPosition)
        {
            // Inverse of the shift above: with the same segment, original (5,6) maps back to
            // generated (5-5+0, 6-2+10) = (0,14).
            return new SourcePosition(
                originalPosition.Line - this.OriginalPosition.Line + this.GeneratedPosition.Line,
                originalPosition.Column - this.OriginalPosition.Column + this.GeneratedPosition.Column,
                originalPosition.Type);
        }
    }
}
