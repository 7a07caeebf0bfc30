/*
 * Range of text between a start and an end TextLocation, stored as four line and column numbers.
 * Nothing is validated, so inverted or negative spans can be built. Equality, containment, union
 * and ordering are all defined on the two locations. ShiftForward and ShiftBackward convert a span
 * between coordinates relative to an embedded fragment and coordinates in the enclosing text, each
 * undoing the other.
 */
using System;

namespace Telerik.BlackDragon.Client.Text
{
    public struct TextSpan : IEquatable<TextSpan>, IComparable<TextSpan>
    {
        /// <summary>
        /// All-zero span; IsValid is false for it, and Union treats it as an identity.
        /// </summary>
        public static readonly TextSpan Empty = new TextSpan(0, 0, 0, 0);

        public static readonly TextSpan Full = new TextSpan(1, 1, 1000000, 1);

        /// <summary>
        /// Every field is -1, so this span is empty but not valid.
        /// </summary>
        public static readonly TextSpan Invalid = new TextSpan(-1, -1, -1, -1);

        private readonly int endColumn;
        private readonly int endLine;
        private readonly int startColumn;
        private readonly int startLine;

        public TextSpan(int startLine, int startColumn, int endLine, int endColumn)
        {
            this.startLine = startLine;
            this.startColumn = startColumn;
            this.endLine = endLine;
            this.endColumn = endColumn;
        }

        public TextSpan(TextLocation start, TextLocation end)
        {
            this.startLine = start.Line;
            this.startColumn = start.Column;
            this.endLine = end.Line;
            this.endColumn = end.Column;
        }

        public static bool operator !=(TextSpan self, TextSpan other)
        {
            return self.startColumn != other.startColumn || self.startLine != other.startLine || self.endColumn != other.endColumn || self.endLine != other.endLine;
        }

        public static bool operator ==(TextSpan self, TextSpan other)
        {
            return self.startColumn == other.startColumn && self.startLine == other.startLine && self.endColumn == other.endColumn && self.endLine == other.endLine;
        }

        public int EndColumn
        {
            get
            {
                return this.endColumn;
            }
        }

        public int EndLine
        {
            get
            {
                return this.endLine;
            }
        }

        public TextLocation EndLocation
        {
            get
            {
                return new TextLocation(this.endLine, this.endColumn);
            }
        }

        /// <summary>
        /// Means zero width regardless of position, so (3,4,3,4) is empty just like Empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return this.StartLocation == this.EndLocation;
            }
        }

        public bool IsInverted
        {
            get
            {
                return this.StartLine > this.EndLine || (this.StartLine == this.EndLine && this.StartColumn > this.EndColumn);
            }
        }

        /// <summary>
        /// Requires a start after (0,0) and an end not before the start. So (1,1,1,1) is valid,
        /// while Empty, Invalid and (2,5,2,4) are not.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return new TextLocation(0, 0) < this.StartLocation && this.StartLocation <= this.EndLocation;
            }
        }

        public int LinesCount
        {
            get
            {
                return this.EndLine - this.StartLine + 1;
            }
        }

        public int StartColumn
        {
            get
            {
                return this.startColumn;
            }
        }

        public int StartLine
        {
            get
            {
                return this.startLine;
            }
        }

        public TextLocation StartLocation
        {
            get
            {
                return new TextLocation(this.startLine, this.startColumn);
            }
        }

        /// <summary>
        /// Expects exactly four integers separated by single spaces, such as "2 5 4 1", after outer
        /// whitespace is trimmed. A doubled space yields an extra empty entry and a
        /// FormatException. The comma-separated output of ToString is not accepted.
        /// </summary>
        public static TextSpan Parse(string s)
        {
            var values = s.Trim().Split(' ');
            if (values.Length != 4)
            {
                throw new FormatException();
            }

            var startLine = int.Parse(values[0]);
            var startColumn = int.Parse(values[1]);
            var endLine = int.Parse(values[2]);
            var endColumn = int.Parse(values[3]);

            return new TextSpan(startLine, startColumn, endLine, endColumn);
        }

        public override bool Equals(object obj)
        {
            if (!(obj is TextSpan))
            {
                return false;
            }

            return this.Equals((TextSpan)obj);
        }

        public bool Equals(TextSpan other)
        {
            return this.startColumn == other.startColumn
                   && this.startLine == other.startLine
                   && this.endColumn == other.endColumn
                   && this.endLine == other.endLine;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return this.startColumn ^ (this.endColumn << 7) ^ (this.startLine << 14) ^ (this.endLine << 23);
            }
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}, {3}", this.startLine, this.startColumn, this.endLine, this.endColumn);
        }

        public bool Contains(TextSpan codeSpan)
        {
            return this.Contains(codeSpan.StartLocation)
                   && this.Contains(codeSpan.EndLocation);
        }

        /// <summary>
        /// Inclusive at both ends. A single-line span checks the column range on its own line.
        /// Otherwise, lines strictly between start and end accept any column, and only the boundary
        /// lines check a column. For span (2,5,4,3), (3,100) and (4,3) are inside, while (2,4) and
        /// (4,4) are not.
        /// </summary>
        public bool Contains(TextLocation location)
        {
            if (this.StartLine == this.EndLine)
            {
                return location.Line == this.startLine
                       && this.startColumn <= location.Column
                       && this.endColumn >= location.Column;
            }

            if (location.Line < this.startLine)
            {
                return false;
            }

            if (location.Line > this.endLine)
            {
                return false;
            }

            if (location.Line == this.startLine)
            {
                return location.Column >= this.startColumn;
            }

            if (location.Line == this.endLine)
            {
                return location.Column <= this.endColumn;
            }

            return true;
        }

        /// <summary>
        /// Covers both spans from the earlier start to the later end, including any gap between
        /// them: (1,1,1,5) with (3,2,3,4) gives (1,1,3,4). An operand equal to Empty is ignored, so
        /// a fold over several spans can start from Empty.
        /// </summary>
        public static TextSpan Union(TextSpan span1, TextSpan span2)
        {
            if (span1 == TextSpan.Empty)
            {
                return span2;
            }

            if (span2 == TextSpan.Empty)
            {
                return span1;
            }

            var newStart = TextLocation.Min(span1.StartLocation, span2.StartLocation);
            var newEnd = TextLocation.Max(span1.EndLocation, span2.EndLocation);
            return new TextSpan(newStart, newEnd);
        }

        /// <summary>
        /// Orders by start location only, and end positions are never consulted. Two unequal spans
        /// with the same start both compare as 1 against each other.
        /// </summary>
        public int CompareTo(TextSpan other)
        {
            if (this == other)
            {
                return 0;
            }

            if (this.StartLine > other.StartLine || (this.StartLine == other.StartLine && this.StartColumn >= other.StartColumn))
            {
                return 1;
            }

            return -1;
        }

        public TextSpan ShiftForward(TextLocation toPrepend)
        {
            var startColumn = this.StartColumn;
            var endColumn = this.EndColumn;

            if (this.StartLine == 1)
            {
                startColumn += toPrepend.Column - 1;
            }

            if (this.EndLine == 1)
            {
                endColumn += toPrepend.Column - 1;
            }

            var preprendedSpan = new TextSpan(
                this.StartLine + toPrepend.Line - 1,
                startColumn,
                this.EndLine + toPrepend.Line - 1,
                endColumn);

            return preprendedSpan;
        }

        /// <summary>
        /// Reverses ShiftForward for the same toPrepend. Columns are reduced only on toPrepend's
        /// line, then lines are renumbered from it, so (10,7,11,4) with (10,5) returns (1,3,2,4).
        /// </summary>
        public TextSpan ShiftBackward(TextLocation toPrepend)
        {
            var startColumn = this.StartColumn;
            var endColumn = this.EndColumn;

            if (this.StartLine == toPrepend.Line)
            {
                startColumn -= toPrepend.Column - 1;
            }

            if (this.EndLine == toPrepend.Line)
            {
                endColumn -= toPrepend.Column - 1;
            }

            var preprendedSpan = new TextSpan(
                this.StartLine - toPrepend.Line + 1,
                startColumn,
                this.EndLine - toPrepend.Line + 1,
                endColumn);

            return preprendedSpan;
        }
    }
}
