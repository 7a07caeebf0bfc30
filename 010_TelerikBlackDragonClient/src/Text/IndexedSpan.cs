/*
 * Span over a buffer given as a start offset and a length; it is the offset-based counterpart of
 * TextSpan that ITextBuffer converts to and from. Equality and hashing compare start and length.
 * None is a sentinel with start -1 and length 0.
 */
using System;

namespace Telerik.BlackDragon.Client.Text
{
    public struct IndexedSpan : IEquatable<IndexedSpan>
    {
        public static readonly IndexedSpan None = new IndexedSpan(-1, 0);

        public IndexedSpan(int start, int length)
            : this()
        {
            this.Start = start;
            this.Length = length;
        }

        public int Start
        {
            get;
            private set;
        }

        public int Length
        {
            get;
            private set;
        }

        public int End
        {
            get
            {
                // Computed as start plus length, so start 5 with length 3 gives 8. ToString prints
                // the start and this end rather than the length.
                return this.Start + this.Length;
            }
        }

        public bool IsEmpty
        {
            get
            {
                return this.Length == 0;
            }
        }

        public bool IsInverted
        {
            get
            {
                // A negative length puts End before Start; such spans count as inverted rather
                // than empty.
                return this.Length < 0;
            }
        }

        public static bool operator !=(IndexedSpan self, IndexedSpan other)
        {
            return !(self == other);
        }

        public static bool operator ==(IndexedSpan self, IndexedSpan other)
        {
            return self.Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = (hash * 23) + this.Start.GetHashCode();
                hash = (hash * 23) + this.Length.GetHashCode();
                return hash;
            }
        }

        public bool Equals(IndexedSpan value)
        {
            return this.Start == value.Start
                   && this.Length == value.Length;
        }

        public override bool Equals(object obj)
        {
            return obj is IndexedSpan && this.Equals((IndexedSpan)obj);
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}", this.Start, this.End);
        }

        public bool Contains(IndexedSpan codeSpan)
        {
            return this.Contains(codeSpan.Start)
                   && this.Contains(codeSpan.End);
        }

        /// <summary>
        /// Both bounds are inclusive: start 5 with length 3 contains 5 through 8, so
        /// Contains(IndexedSpan) accepts a span ending exactly at End.
        /// </summary>
        public bool Contains(int location)
        {
            return this.Start <= location && location <= this.End;
        }
    }
}
