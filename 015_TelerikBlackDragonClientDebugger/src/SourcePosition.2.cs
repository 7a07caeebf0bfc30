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
    /// </summary>
    [DebuggerDisplay(@"\{Line: {Line}, Column: {Column}, IndexType: {Type}\}")]
    public struct SourcePosition
    {
        public int Line;
        public int Column;
        public SourcePositionType Type;
    }
}
