/*
 * Pairs a start and an end SourcePosition in one base and converts both ends together. It can also
 * build a span from a line's text that leaves out the surrounding whitespace.
 */
using System;
using System.Linq;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    #region SourceSpan

    public sealed class SourceSpan
    {
        public SourcePosition EndPosition { get; private set; }

        public SourcePosition StartPosition { get; private set; }

        public SourceSpan() : this(0, 0, 0, 0, SourcePositionType.ZeroBased)
        {
        }

        /// <summary>
        /// The copy uses the start position's base for both ends.
        /// </summary>
        public SourceSpan(SourceSpan copyFrom) : this(copyFrom.StartPosition, copyFrom.EndPosition, copyFrom.StartPosition.Type)
        {
        }

        public SourceSpan(int startLine, int endLine, int startColumn, int endColumn, SourcePositionType type)
        {
            this.StartPosition = new SourcePosition(startLine, startColumn, type);
            this.EndPosition = new SourcePosition(endLine, endColumn, type);
        }

        public SourceSpan(SourcePosition start, SourcePosition end, SourcePositionType type)
        {
            // Both ends are converted to the requested base, so inputs in mixed bases come out
            // consistent.
            this.StartPosition = type == SourcePositionType.ZeroBased ? start.AsZeroBased() : start.AsOneBased();
            this.EndPosition = type == SourcePositionType.ZeroBased ? end.AsZeroBased() : end.AsOneBased();
        }

        public SourceSpan AsOneBased()
        {
            // Returns the same instance only when both ends are already one-based; otherwise it
            // returns a converted copy.
            if (this.StartPosition.Type == SourcePositionType.OneBased && this.EndPosition.Type == SourcePositionType.OneBased)
            {
                return this;
            }

            return new SourceSpan(this.StartPosition, this.EndPosition, SourcePositionType.OneBased);
        }

        public SourceSpan AsZeroBased()
        {
            if (this.StartPosition.Type == SourcePositionType.ZeroBased && this.EndPosition.Type == SourcePositionType.ZeroBased)
            {
                return this;
            }

            return new SourceSpan(this.StartPosition, this.EndPosition, SourcePositionType.ZeroBased);
        }

        public static SourceSpan GetValidSpanFromLineText(int line, SourcePositionType type, string text)
        {
            var chars = text.ToCharArray();
            // start counts the leading whitespace and end is the index of the last non-whitespace
            // char. For "  foo();  " (length 10), start is 2 and end is 10 - 2 - 1 = 7, and both
            // are inclusive.
            int start = chars.TakeWhile(c => char.IsWhiteSpace(c)).Count();
            int end = chars.Length - Enumerable.Reverse(chars).TakeWhile(c => char.IsWhiteSpace(c)).Count() - 1;

            // For empty or all-whitespace text, end comes out below start: "   " gives start 3 and
            // end -1.
            return new SourceSpan(line, line, start, end, type);
        }

        /// <summary>
        /// Both ends must sit at the origin after conversion to zero-based, so a one-based span
        /// from (1,1) to (1,1) counts as zero.
        /// </summary>
        public static bool IsZero(SourceSpan sourceSpan)
        {
            if (!SourcePosition.IsZero(sourceSpan.StartPosition))
            {
                return false;
            }

            return SourcePosition.IsZero(sourceSpan.EndPosition);
        }
    }

    #endregion
}
