using System.Diagnostics;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    /// <summary>
    /// Defines type of <see cref="SourcePosition"/>
    /// </summary>
    public enum SourcePositionType
    {
        /// <summary>
        /// Says whether Line and Column count from zero or from one, so callers must convert before
        /// mixing positions.
        /// </summary>
        ZeroBased,
        OneBased
    }

    /// <summary>
    /// Represents an instruction position within original source.
    /// A line and column plus the base they are counted from; the conversions keep the two bases
    /// from being mixed.
    /// </summary>
    [DebuggerDisplay(@"\{Line: {Line}, Column: {Column}, IndexType: {Type}\}")]
    public sealed class SourcePosition
    {
        public int Column { get; private set; }

        public int Line { get; private set; }

        public SourcePositionType Type { get; private set; }

        public SourcePosition() : this(0, 0, SourcePositionType.ZeroBased)
        {
        }

        /// <summary>
        /// A zero-based position, as the device debug protocols report it.
        /// </summary>
        public SourcePosition(int line, int column) : this(line, column, SourcePositionType.ZeroBased)
        {
        }

        public SourcePosition(int line, int column, SourcePositionType type)
        {
            this.Line = line;
            this.Column = column;
            this.Type = type;
        }

        /// <summary>
        /// A position already in the target base is returned unchanged; otherwise both line and
        /// column shift by one, so zero-based (4, 0) becomes one-based (5, 1).
        /// </summary>
        public SourcePosition AsOneBased()
        {
            if (this.Type == SourcePositionType.OneBased)
            {
                return this;
            }

            return new SourcePosition(this.Line + 1, this.Column + 1, SourcePositionType.OneBased);
        }

        public SourcePosition AsZeroBased()
        {
            if (this.Type == SourcePositionType.ZeroBased)
            {
                return this;
            }

            return new SourcePosition(this.Line - 1, this.Column - 1, SourcePositionType.ZeroBased);
        }

        /// <summary>
        /// Comparison happens in zero-based terms, so one-based (1, 1) also counts as zero.
        /// </summary>
        public static bool IsZero(SourcePosition position)
        {
            var zeroBased = position.AsZeroBased();
            if (zeroBased.Line != 0)
            {
                return false;
            }

            return zeroBased.Column == 0;
        }
    }
}
