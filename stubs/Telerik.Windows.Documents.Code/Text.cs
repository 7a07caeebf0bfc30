// Stand-in for the code text model (Telerik.Windows.Documents.Code.Text): a document whose edits produce immutable
// snapshots linked by versions, with spans, lines and the changes between versions.
namespace Telerik.Windows.Documents.Code.Text
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Telerik.Windows.Documents.Code.Text.DataStructures;

    public struct Span : IEquatable<Span>
    {
        public static readonly Span Empty = new Span(0, 0);

        public Span(int start, int length)
        {
            if (start < 0 || length < 0)
            {
                throw new ArgumentOutOfRangeException(start < 0 ? "start" : "length");
            }

            this.Start = start;
            this.Length = length;
        }

        public int Start { get; private set; }

        public int Length { get; private set; }

        public int End
        {
            get { return this.Start + this.Length; }
        }

        public bool IsEmpty
        {
            get { return this.Length == 0; }
        }

        public static Span FromBounds(int start, int end)
        {
            return new Span(start, end - start);
        }

        public bool Contains(int position)
        {
            return position >= this.Start && position < this.End;
        }

        public bool OverlapsWith(Span span)
        {
            return Math.Max(this.Start, span.Start) < Math.Min(this.End, span.End);
        }

        public bool IntersectsWith(Span span)
        {
            return span.Start <= this.End && span.End >= this.Start;
        }

        public Span? Intersection(Span span)
        {
            int start = Math.Max(this.Start, span.Start);
            int end = Math.Min(this.End, span.End);
            return start <= end ? FromBounds(start, end) : null;
        }

        public bool Equals(Span other)
        {
            return this.Start == other.Start && this.Length == other.Length;
        }

        public override bool Equals(object obj)
        {
            return obj is Span && this.Equals((Span)obj);
        }

        public override int GetHashCode()
        {
            return (this.Start * 397) ^ this.Length;
        }

        public static bool operator ==(Span left, Span right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(Span left, Span right)
        {
            return !left.Equals(right);
        }

        public override string ToString()
        {
            return "[" + this.Start + ".." + this.End + ")";
        }
    }

    public enum PositionAnchoringType
    {
        None,
        Forward,
        Backward,
        NoAnchoring,
        PrecedingNewLine
    }

    public static class LineBreak
    {
        public const char NewLine = '\n';

        public const string NewLineString = "\n";

        public static bool IsLineBreak(char c)
        {
            return c == '\n' || c == '\r';
        }
    }

    /// <summary>One replacement: the text at OldSpan (before) became NewText, now at NewSpan.</summary>
    public class TextChange
    {
        public TextChange(int position, string oldText, string newText)
        {
            this.OldText = oldText ?? string.Empty;
            this.NewText = newText ?? string.Empty;
            this.OldSpan = new Span(position, this.OldText.Length);
            this.NewSpan = new Span(position, this.NewText.Length);
        }

        public Span OldSpan { get; private set; }

        public Span NewSpan { get; private set; }

        public string OldText { get; private set; }

        public string NewText { get; private set; }

        public int Delta
        {
            get { return this.NewText.Length - this.OldText.Length; }
        }

        public int LineCountDelta
        {
            get { return CountLines(this.NewText) - CountLines(this.OldText); }
        }

        public int TranslatePosition(int position, PositionAnchoringType anchoring)
        {
            if (position < this.OldSpan.Start)
            {
                return position;
            }

            if (position > this.OldSpan.End || (position == this.OldSpan.End && position > this.OldSpan.Start))
            {
                return position + this.Delta;
            }

            // At the insertion point or inside the replaced text: to the start or the end of the new text.
            return anchoring == PositionAnchoringType.Backward ? this.NewSpan.Start : this.NewSpan.End;
        }

        internal static int CountLines(string text)
        {
            int count = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\n' || (text[i] == '\r' && (i + 1 == text.Length || text[i + 1] != '\n')))
                {
                    count++;
                }
            }

            return count;
        }
    }

    /// <summary>A version of a document; Next and ChangeToNextVersion are set when the document is edited.</summary>
    public class TextVersion
    {
        internal TextVersion(int versionNumber)
        {
            this.VersionNumber = versionNumber;
        }

        public int VersionNumber { get; private set; }

        public TextVersion Next { get; private set; }

        public TextChange ChangeToNextVersion { get; private set; }

        internal TextVersion CreateNext(TextChange change)
        {
            this.ChangeToNextVersion = change;
            this.Next = new TextVersion(this.VersionNumber + 1);
            return this.Next;
        }
    }

    /// <summary>The immutable text of one document version, split into lines.</summary>
    public class TextSnapshot
    {
        private readonly string text;
        private readonly List<int> lineStarts;

        internal TextSnapshot(TextDocument document, TextVersion version, string text)
        {
            this.Document = document;
            this.Version = version;
            this.text = text;
            this.lineStarts = new List<int> { 0 };
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == '\n' || (text[i] == '\r' && (i + 1 == text.Length || text[i + 1] != '\n')))
                {
                    this.lineStarts.Add(i + 1);
                }
            }
        }

        public TextDocument Document { get; private set; }

        public TextVersion Version { get; private set; }

        public int Length
        {
            get { return this.text.Length; }
        }

        public int LineCount
        {
            get { return this.lineStarts.Count; }
        }

        public Span Span
        {
            get { return new Span(0, this.text.Length); }
        }

        public IEnumerable<TextSnapshotLine> Lines
        {
            get
            {
                for (int i = 0; i < this.LineCount; i++)
                {
                    yield return this.GetLineFromLineNumber(i);
                }
            }
        }

        public string GetText()
        {
            return this.text;
        }

        public string GetText(Span span)
        {
            return this.text.Substring(span.Start, span.Length);
        }

        public IRope Substring(Span span)
        {
            return RopeBuilder.CreateRope(this.GetText(span));
        }

        public TextSnapshotLine GetLineFromLineNumber(int lineNumber)
        {
            if (lineNumber < 0 || lineNumber >= this.LineCount)
            {
                throw new ArgumentOutOfRangeException("lineNumber");
            }

            int start = this.lineStarts[lineNumber];
            int endWithBreak = lineNumber + 1 < this.LineCount ? this.lineStarts[lineNumber + 1] : this.text.Length;
            int end = endWithBreak;
            while (end > start && LineBreak.IsLineBreak(this.text[end - 1]) && end > endWithBreak - 2)
            {
                end--;
            }

            return new TextSnapshotLine(this, lineNumber, Span.FromBounds(start, end), Span.FromBounds(start, endWithBreak));
        }

        public TextSnapshotLine GetLineFromPosition(int position)
        {
            if (position < 0 || position > this.text.Length)
            {
                throw new ArgumentOutOfRangeException("position");
            }

            int index = this.lineStarts.BinarySearch(position);
            return this.GetLineFromLineNumber(index >= 0 ? index : ~index - 1);
        }

        public override string ToString()
        {
            return this.text;
        }
    }

    public class TextSnapshotLine
    {
        internal TextSnapshotLine(TextSnapshot snapshot, int lineNumber, Span span, Span spanIncludingLineBreak)
        {
            this.Snapshot = snapshot;
            this.LineNumber = lineNumber;
            this.Span = span;
            this.SpanIncludingLineBreak = spanIncludingLineBreak;
        }

        public TextSnapshot Snapshot { get; private set; }

        public int LineNumber { get; private set; }

        public Span Span { get; private set; }

        public Span SpanIncludingLineBreak { get; private set; }

        public string GetText()
        {
            return this.Snapshot.GetText(this.Span);
        }

        /// <summary>Gives the width of the line's leading whitespace in columns, a tab reaching the next tab stop.</summary>
        public int GetLineIndentationLength(int tabSize)
        {
            string text = this.GetText();
            int columns = 0;
            foreach (char c in text)
            {
                if (c == '\t')
                {
                    columns += tabSize - (columns % tabSize);
                }
                else if (c == ' ')
                {
                    columns++;
                }
                else
                {
                    break;
                }
            }

            return columns;
        }

        public string GetTextIncludingLineBreak()
        {
            return this.Snapshot.GetText(this.SpanIncludingLineBreak);
        }

        public override bool Equals(object obj)
        {
            TextSnapshotLine other = obj as TextSnapshotLine;
            return other != null && other.Snapshot == this.Snapshot && other.LineNumber == this.LineNumber;
        }

        public override int GetHashCode()
        {
            return this.Snapshot.GetHashCode() ^ this.LineNumber;
        }
    }

    public class TextContentChangedEventArgs : EventArgs
    {
        public TextContentChangedEventArgs(TextSnapshot beforeChangeSnapshot, TextSnapshot afterChangeSnapshot)
        {
            this.BeforeChangeSnapshot = beforeChangeSnapshot;
            this.AfterChangeSnapshot = afterChangeSnapshot;
        }

        public TextSnapshot BeforeChangeSnapshot { get; private set; }

        public TextSnapshot AfterChangeSnapshot { get; private set; }

        public TextVersion BeforeChangeVersion
        {
            get { return this.BeforeChangeSnapshot.Version; }
        }

        public TextVersion AfterChangeVersion
        {
            get { return this.AfterChangeSnapshot.Version; }
        }
    }

    public class TextContentChangingEventArgs : EventArgs
    {
        public TextContentChangingEventArgs(TextSnapshot beforeChangeSnapshot, TextChange change)
        {
            this.BeforeChangeSnapshot = beforeChangeSnapshot;
            this.Change = change;
        }

        public TextSnapshot BeforeChangeSnapshot { get; private set; }

        public TextChange Change { get; private set; }

        public bool Canceled { get; private set; }

        public void Cancel()
        {
            this.Canceled = true;
        }
    }

    /// <summary>
    /// A text buffer. Each edit makes a new snapshot: TextContentChanging runs before it, then PreviewTextContentChanged
    /// (for positions that map themselves onto the new snapshot), then TextContentChanged.
    /// </summary>
    public class TextDocument
    {
        private int updateCount;

        public TextDocument()
            : this(string.Empty)
        {
        }

        public TextDocument(string text)
        {
            this.CurrentSnapshot = new TextSnapshot(this, new TextVersion(0), text ?? string.Empty);
        }

        public event EventHandler<TextContentChangingEventArgs> TextContentChanging;

        public event EventHandler<TextContentChangedEventArgs> PreviewTextContentChanged;

        public event EventHandler<TextContentChangedEventArgs> TextContentChanged;

        public TextSnapshot CurrentSnapshot { get; private set; }

        public bool IsUpdateInProgress
        {
            get { return this.updateCount > 0; }
        }

        public TextSnapshot Insert(int position, string text)
        {
            return this.Replace(new Span(position, 0), text);
        }

        public TextSnapshot Delete(Span span)
        {
            return this.Replace(span, string.Empty);
        }

        public TextSnapshot Replace(Span span, string text)
        {
            TextSnapshot before = this.CurrentSnapshot;
            if (span.End > before.Length)
            {
                throw new ArgumentOutOfRangeException("span");
            }

            TextChange change = new TextChange(span.Start, before.GetText(span), text);
            TextContentChangingEventArgs changing = new TextContentChangingEventArgs(before, change);
            EventHandler<TextContentChangingEventArgs> changingHandler = this.TextContentChanging;
            if (changingHandler != null)
            {
                changingHandler(this, changing);
            }

            if (changing.Canceled)
            {
                return before;
            }

            this.updateCount++;
            try
            {
                string oldText = before.GetText();
                string newText = oldText.Substring(0, span.Start) + change.NewText + oldText.Substring(span.End);
                TextSnapshot after = new TextSnapshot(this, before.Version.CreateNext(change), newText);
                TextContentChangedEventArgs args = new TextContentChangedEventArgs(before, after);
                this.CurrentSnapshot = after;
                EventHandler<TextContentChangedEventArgs> preview = this.PreviewTextContentChanged;
                if (preview != null)
                {
                    preview(this, args);
                }

                EventHandler<TextContentChangedEventArgs> changed = this.TextContentChanged;
                if (changed != null)
                {
                    changed(this, args);
                }

                return after;
            }
            finally
            {
                this.updateCount--;
            }
        }
    }

    public static class TextUtility
    {
        public static void GetLineAndColumnNumbersFromIndex(TextDocument document, int index, out int lineNumber, out int columnNumber)
        {
            TextSnapshotLine line = document.CurrentSnapshot.GetLineFromPosition(index);
            lineNumber = line.LineNumber;
            columnNumber = index - line.Span.Start;
        }

        public static string GetTopLines(string text, int count)
        {
            StringBuilder builder = new StringBuilder();
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length && i < count; i++)
            {
                if (i > 0)
                {
                    builder.Append('\n');
                }

                builder.Append(lines[i].TrimEnd('\r'));
            }

            return builder.ToString();
        }

        public static bool IsAtWordStart(TextDocument document, int lineNumber, int columnNumber)
        {
            TextSnapshotLine line = document.CurrentSnapshot.GetLineFromLineNumber(lineNumber);
            string text = line.GetText();
            if (columnNumber == 0 || columnNumber >= text.Length)
            {
                return true;
            }

            char current = text[columnNumber];
            char previous = text[columnNumber - 1];
            return !char.IsWhiteSpace(current) && (char.IsWhiteSpace(previous) || IsWordChar(current) != IsWordChar(previous));
        }

        public static string SanitizeNewLines(string text)
        {
            return text == null ? null : text.Replace("\r\n", LineBreak.NewLineString).Replace('\r', LineBreak.NewLine);
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }
    }
}

namespace Telerik.Windows.Documents.Code.Text.DataStructures
{
    /// <summary>A read-only piece of text.</summary>
    public interface IRope
    {
        int Length { get; }

        char this[int index] { get; }

        IRope Append(string text);
    }

    public static class RopeBuilder
    {
        public static IRope CreateRope(string text)
        {
            return new StringRope(text ?? string.Empty);
        }

        private class StringRope : IRope
        {
            private readonly string text;

            public StringRope(string text)
            {
                this.text = text;
            }

            public int Length
            {
                get { return this.text.Length; }
            }

            public char this[int index]
            {
                get { return this.text[index]; }
            }

            public IRope Append(string text)
            {
                return new StringRope(this.text + text);
            }

            public override string ToString()
            {
                return this.text;
            }
        }
    }
}
