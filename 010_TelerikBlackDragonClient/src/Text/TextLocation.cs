using System;

namespace Telerik.BlackDragon.Client.Text
{
    public struct TextLocation : IComparable<TextLocation>
    {
        public static readonly TextLocation None;

        private readonly int line;
        private readonly int column;

        public TextLocation(int lineNo, int columnNo)
        {
            this.line = lineNo;
            this.column = columnNo;
        }

        /// <summary>
        /// Runs once before the type is first used, so None is set before any code can read it.
        /// </summary>
        static TextLocation()
        {
            None = new TextLocation(16707566, 0);
        }

        public static bool operator !=(TextLocation left, TextLocation right)
        {
            return !(left == right);
        }

        public static bool operator <(TextLocation left, TextLocation right)
        {
            return left.line < right.line || (left.line == right.line && left.column < right.column);
        }

        public static bool operator <=(TextLocation left, TextLocation right)
        {
            return left.line < right.line || (left.line == right.line && left.column <= right.column);
        }

        public static bool operator ==(TextLocation left, TextLocation right)
        {
            return left.Line == right.Line && left.Column == right.Column;
        }

        public static bool operator >(TextLocation left, TextLocation right)
        {
            return left.line > right.line || (left.line == right.line && left.column > right.column);
        }

        public static bool operator >=(TextLocation left, TextLocation right)
        {
            return left.line > right.line || (left.line == right.line && left.column >= right.column);
        }

        public int Column
        {
            get
            {
                return this.column;
            }
        }

        public int Line
        {
            get
            {
                return this.line;
            }
        }

        /// <summary>
        /// Returns only -1, 0 or 1, deciding on the line difference first and on the column
        /// difference only when the lines match; (4,1) against (3,90) gives 1.
        /// </summary>
        public static int Compare(TextLocation left, TextLocation right)
        {
            var lineValue = left.line - right.line;
            if (lineValue < 0)
            {
                return -1;
            }

            if (lineValue > 0)
            {
                return 1;
            }

            lineValue = left.column - right.column;
            if (lineValue < 0)
            {
                return -1;
            }

            if (lineValue > 0)
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Agrees with Compare but is built from the &lt; and == operators.
        /// </summary>
        public int CompareTo(TextLocation other)
        {
            if (this < other)
            {
                return -1;
            }

            if (this == other)
            {
                return 0;
            }

            return 1;
        }

        public bool Equals(TextLocation locaiton)
        {
            return this == locaiton;
        }

        /// <summary>
        /// Only a boxed TextLocation can match; any other type, including a TextSpan, returns
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (obj.GetType() != typeof(TextLocation))
            {
                return false;
            }

            return Equals((TextLocation) obj);
        }

        /// <summary>
        /// Combines the column times 397 with the line by XOR inside unchecked, so large values
        /// wrap instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return (this.column * 397) ^ this.line;
            }
        }

        /// <summary>
        /// Formats as "line, column", for example "3, 7".
        /// </summary>
        public override string ToString()
        {
            return this.line + @", " + this.column;
        }

        /// <summary>
        /// Ties return location1; Min((3,5),(3,2)) gives (3,2).
        /// </summary>
        public static TextLocation Min(TextLocation location1, TextLocation location2)
        {
            if (location1 <= location2)
            {
                return location1;
            }

            return location2;
        }

        /// <summary>
        /// Ties return location2, so with equal arguments Min and Max return different arguments.
        /// </summary>
        public static TextLocation Max(TextLocation location1, TextLocation location2)
        {
            if (location1 <= location2)
            {
                return location2;
            }

            return location1;
        }
    }
}
