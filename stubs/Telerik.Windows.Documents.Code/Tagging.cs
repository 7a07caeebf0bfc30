// Stand-in for the tagging model of the code text model (Telerik.Windows.Documents.Code.Tagging): spans bound to a
// snapshot, tags, taggers and the registry that hands a tagger for each tag type to the editor's layers.
namespace Telerik.Windows.Documents.Code.Tagging
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Telerik.Windows.Controls.CodeEditor.Parsing;
    using Telerik.Windows.Documents.Code.Editor;
    using Telerik.Windows.Documents.Code.Text;

    public enum SpanAnchoringMode
    {
        InclusiveExclusive,
        InclusiveInclusive,
        ExclusiveExclusive,
        ExclusiveInclusive
    }

    /// <summary>A span of one snapshot.</summary>
    public class TextSnapshotSpan
    {
        public TextSnapshotSpan(TextSnapshot snapshot, Span span)
        {
            if (snapshot == null)
            {
                throw new ArgumentNullException("snapshot");
            }

            if (span.End > snapshot.Length)
            {
                throw new ArgumentOutOfRangeException("span");
            }

            this.Snapshot = snapshot;
            this.Span = span;
        }

        public TextSnapshot Snapshot { get; private set; }

        public Span Span { get; private set; }

        public int Start
        {
            get { return this.Span.Start; }
        }

        public int End
        {
            get { return this.Span.End; }
        }

        public int Length
        {
            get { return this.Span.Length; }
        }

        public string GetText()
        {
            return this.Snapshot.GetText(this.Span);
        }

        public NormalizedSnapshotSpanCollection ToNormalizedCollection()
        {
            return new NormalizedSnapshotSpanCollection(this);
        }

        /// <summary>Maps the span through the changes from its snapshot's version to the given snapshot's version.</summary>
        public TextSnapshotSpan TranslateTo(TextSnapshot snapshot, SpanAnchoringMode mode)
        {
            int start = this.Span.Start;
            int end = this.Span.End;
            bool startInclusive = mode == SpanAnchoringMode.InclusiveExclusive || mode == SpanAnchoringMode.InclusiveInclusive;
            bool endInclusive = mode == SpanAnchoringMode.InclusiveInclusive || mode == SpanAnchoringMode.ExclusiveInclusive;
            TextVersion version = this.Snapshot.Version;
            while (version.VersionNumber < snapshot.Version.VersionNumber && version.Next != null)
            {
                TextChange change = version.ChangeToNextVersion;
                start = change.TranslatePosition(start, startInclusive ? PositionAnchoringType.Backward : PositionAnchoringType.Forward);
                end = change.TranslatePosition(end, endInclusive ? PositionAnchoringType.Forward : PositionAnchoringType.Backward);
                end = Math.Max(start, end);
                version = version.Next;
            }

            return new TextSnapshotSpan(snapshot, Span.FromBounds(start, end));
        }

        public override string ToString()
        {
            return this.Span.ToString();
        }
    }

    /// <summary>Snapshot spans sorted by start with overlapping and touching spans joined.</summary>
    public class NormalizedSnapshotSpanCollection : IEnumerable<TextSnapshotSpan>
    {
        private readonly List<TextSnapshotSpan> spans = new List<TextSnapshotSpan>();

        public NormalizedSnapshotSpanCollection(TextSnapshotSpan span)
            : this(new[] { span })
        {
        }

        public NormalizedSnapshotSpanCollection(IEnumerable<TextSnapshotSpan> spans)
        {
            foreach (TextSnapshotSpan span in spans.OrderBy(s => s.Start))
            {
                int last = this.spans.Count - 1;
                if (last >= 0 && span.Start <= this.spans[last].End)
                {
                    TextSnapshotSpan previous = this.spans[last];
                    this.spans[last] = new TextSnapshotSpan(previous.Snapshot, Span.FromBounds(previous.Start, Math.Max(previous.End, span.End)));
                }
                else
                {
                    this.spans.Add(span);
                }
            }
        }

        public int Count
        {
            get { return this.spans.Count; }
        }

        public TextSnapshotSpan this[int index]
        {
            get { return this.spans[index]; }
        }

        public bool IntersectsWith(NormalizedSnapshotSpanCollection other)
        {
            return this.spans.Any(s => other.spans.Any(o => s.Span.IntersectsWith(o.Span)));
        }

        public IEnumerator<TextSnapshotSpan> GetEnumerator()
        {
            return this.spans.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    public interface ITag
    {
    }

    public class TagSpan<T>
        where T : ITag
    {
        public TagSpan(TextSnapshotSpan snapshotSpan, T tag)
        {
            this.SnapshotSpan = snapshotSpan;
            this.Tag = tag;
        }

        public TextSnapshotSpan SnapshotSpan { get; private set; }

        public T Tag { get; private set; }
    }

    public class TagsChangedEventArgs : EventArgs
    {
        public TagsChangedEventArgs(TextSnapshotSpan span)
        {
            this.Span = span;
        }

        public TextSnapshotSpan Span { get; private set; }
    }

    public interface ITagger<T>
        where T : ITag
    {
        event EventHandler<TagsChangedEventArgs> TagsChanged;

        IEnumerable<TagSpan<T>> GetTags(NormalizedSnapshotSpanCollection spans);
    }

    public abstract class TaggerBase<T> : ITagger<T>
        where T : ITag
    {
        protected TaggerBase(ITextDocumentEditor editor)
        {
            if (editor == null)
            {
                throw new ArgumentNullException("editor");
            }

            this.Editor = editor;
        }

        public event EventHandler<TagsChangedEventArgs> TagsChanged;

        public ITextDocumentEditor Editor { get; private set; }

        public TextDocument Document
        {
            get { return this.Editor.Document; }
        }

        public abstract IEnumerable<TagSpan<T>> GetTags(NormalizedSnapshotSpanCollection spans);

        protected void CallOnTagsChanged(Span span)
        {
            EventHandler<TagsChangedEventArgs> handler = this.TagsChanged;
            if (handler != null)
            {
                handler(this, new TagsChangedEventArgs(new TextSnapshotSpan(this.Document.CurrentSnapshot, span)));
            }
        }
    }

    /// <summary>Holds the taggers of an editor; GetTagger returns one tagger that joins every tagger registered for a tag type.</summary>
    public class TaggersRegistry
    {
        private readonly Dictionary<Type, object> aggregates = new Dictionary<Type, object>();

        public void RegisterTagger<T>(ITagger<T> tagger)
            where T : ITag
        {
            this.GetAggregate<T>().Add(tagger);
        }

        public void UnregisterTagger<T>(ITagger<T> tagger)
            where T : ITag
        {
            this.GetAggregate<T>().Remove(tagger);
        }

        public ITagger<T> GetTagger<T>()
            where T : ITag
        {
            return this.GetAggregate<T>();
        }

        private AggregateTagger<T> GetAggregate<T>()
            where T : ITag
        {
            object aggregate;
            if (!this.aggregates.TryGetValue(typeof(T), out aggregate))
            {
                aggregate = new AggregateTagger<T>();
                this.aggregates.Add(typeof(T), aggregate);
            }

            return (AggregateTagger<T>)aggregate;
        }

        private class AggregateTagger<T> : ITagger<T>
            where T : ITag
        {
            private readonly List<ITagger<T>> taggers = new List<ITagger<T>>();

            public event EventHandler<TagsChangedEventArgs> TagsChanged;

            public void Add(ITagger<T> tagger)
            {
                this.taggers.Add(tagger);
                tagger.TagsChanged += this.OnTagsChanged;
            }

            public void Remove(ITagger<T> tagger)
            {
                if (this.taggers.Remove(tagger))
                {
                    tagger.TagsChanged -= this.OnTagsChanged;
                }
            }

            public IEnumerable<TagSpan<T>> GetTags(NormalizedSnapshotSpanCollection spans)
            {
                return this.taggers.ToList().SelectMany(t => t.GetTags(spans));
            }

            private void OnTagsChanged(object sender, TagsChangedEventArgs e)
            {
                EventHandler<TagsChangedEventArgs> handler = this.TagsChanged;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }
    }

    /// <summary>Names a text format definition; keys with the same name are equal.</summary>
    public interface ITextFormatDefinitionKey
    {
        string Name { get; }
    }

    public class TextFormatDefinitionKey : ITextFormatDefinitionKey
    {
        public TextFormatDefinitionKey(string name)
        {
            this.Name = name;
        }

        public string Name { get; private set; }

        public override bool Equals(object obj)
        {
            ITextFormatDefinitionKey other = obj as ITextFormatDefinitionKey;
            return other != null && other.Name == this.Name;
        }

        public override int GetHashCode()
        {
            return this.Name == null ? 0 : this.Name.GetHashCode();
        }

        public override string ToString()
        {
            return this.Name;
        }
    }

    public class ClassificationType : TextFormatDefinitionKey
    {
        public ClassificationType(string name)
            : base(name)
        {
        }
    }

    public static class ClassificationTypes
    {
        /// <summary>
        /// Only these five classification types are defined in this stub; the Telerik class defines
        /// more, so code that uses others will not build against it.
        /// </summary>
        public static readonly ClassificationType Comment = new ClassificationType("Comment");
        public static readonly ClassificationType Identifier = new ClassificationType("Identifier");
        public static readonly ClassificationType Keyword = new ClassificationType("Keyword");
        public static readonly ClassificationType Operator = new ClassificationType("Operator");
        public static readonly ClassificationType PreprocessorKeyword = new ClassificationType("PreprocessorKeyword");
    }

    public class ClassificationTag : ITextFormattingTag
    {
        public ClassificationTag(ClassificationType classificationType)
        {
            this.ClassificationType = classificationType;
        }

        public ClassificationType ClassificationType { get; private set; }

        public ITextFormatDefinitionKey FormatDefinitionKey
        {
            get { return this.ClassificationType; }
        }
    }

    /// <summary>A tag that names the text format definition it is drawn with.</summary>
    public abstract class FormattingTag : ITextFormattingTag
    {
        protected FormattingTag(ITextFormatDefinitionKey formatDefinitionKey)
        {
            this.FormatDefinitionKey = formatDefinitionKey;
        }

        public ITextFormatDefinitionKey FormatDefinitionKey { get; private set; }
    }

    public class TextHighlightTag : FormattingTag
    {
        public TextHighlightTag(ITextFormatDefinitionKey formatDefinitionKey)
            : base(formatDefinitionKey)
        {
        }
    }

    public class TextBorderTag : FormattingTag
    {
        public TextBorderTag(ITextFormatDefinitionKey formatDefinitionKey)
            : base(formatDefinitionKey)
        {
        }
    }

    public class UnderlineTag : FormattingTag
    {
        public UnderlineTag(ITextFormatDefinitionKey formatDefinitionKey)
            : base(formatDefinitionKey)
        {
        }
    }

    public class ToolTipTag : ITag
    {
        public ToolTipTag(object toolTipContent)
        {
            this.ToolTipContent = toolTipContent;
        }

        public object ToolTipContent { get; private set; }
    }

    public class FoldingRegionTag : ITag
    {
        public FoldingRegionTag(string title, bool isDefaultFolded, object foldedToolTipContent)
        {
            this.Title = title;
            this.IsDefaultFolded = isDefaultFolded;
            this.FoldedToolTipContent = foldedToolTipContent;
        }

        public string Title { get; private set; }

        public bool IsDefaultFolded { get; private set; }

        public object FoldedToolTipContent { get; private set; }
    }
}

namespace Telerik.Windows.Controls.CodeEditor.Parsing
{
    using Telerik.Windows.Documents.Code.Tagging;

    /// <summary>A tag drawn with a text format definition.</summary>
    public interface ITextFormattingTag : ITag
    {
        ITextFormatDefinitionKey FormatDefinitionKey { get; }
    }
}

namespace Telerik.Windows.Documents.Code.Editor
{
    using System;
    using Telerik.Windows.Documents.Code.Tagging;
    using Telerik.Windows.Documents.Code.Text;

    /// <summary>The editor a tagger works for: its document and the document's edits.</summary>
    public interface ITextDocumentEditor
    {
        event EventHandler<TextContentChangedEventArgs> DocumentContentChanged;

        TextDocument Document { get; }

        TaggersRegistry TaggersRegistry { get; }
    }
}
