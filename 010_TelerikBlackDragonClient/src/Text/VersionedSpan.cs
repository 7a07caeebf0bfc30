/*
 * Ties a TextSpan to the buffer version it was measured in, plus a SpanAnchoringMode; the
 * two-argument constructor picks EdgeAfterInsertion.
 */
using Telerik.BlackDragon.Client.Text.Versioning;

namespace Telerik.BlackDragon.Client.Text
{
    public struct VersionedSpan
    {
        /// <summary>
        /// Default value: an all-zero span, version 0 and EdgeExclusive, which is the enum's zero
        /// member.
        /// </summary>
        public static readonly VersionedSpan Empty;

        public VersionedSpan(TextSpan codeSpan, int versionNumber)
            : this(codeSpan, versionNumber, SpanAnchoringMode.EdgeAfterInsertion)
        {
        }

        public VersionedSpan(TextSpan codeSpan, int versionNumber, SpanAnchoringMode spanAnchoringMode)
            : this()
        {
            this.Span = codeSpan;
            this.VersionNumber = versionNumber;
            this.SpanAnchoringMode = spanAnchoringMode;
        }

        public TextSpan Span
        {
            get;
            private set;
        }

        public int VersionNumber
        {
            get;
            private set;
        }

        public SpanAnchoringMode SpanAnchoringMode
        {
            get;
            private set;
        }

        /// <summary>
        /// Delegates to Equals, so the operators share its rule of ignoring the anchoring mode.
        /// </summary>
        public static bool operator ==(VersionedSpan self, VersionedSpan other)
        {
            return self.Equals(other);
        }

        public static bool operator !=(VersionedSpan self, VersionedSpan other)
        {
            return !self.Equals(other);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = (hash * 23) + this.Span.GetHashCode();
                hash = (hash * 23) + this.VersionNumber.GetHashCode();
                return hash;
            }
        }

        /// <summary>
        /// Compares only span and version; anchoring mode is ignored here and in GetHashCode. So
        /// Empty equals new VersionedSpan(TextSpan.Empty, 0), even though that one uses
        /// EdgeAfterInsertion.
        /// </summary>
        public bool Equals(VersionedSpan value)
        {
            return this.Span.Equals(value.Span)
                   && this.VersionNumber == value.VersionNumber;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is VersionedSpan))
            {
                return false;
            }

            return this.Equals((VersionedSpan)obj);
        }
    }
}
