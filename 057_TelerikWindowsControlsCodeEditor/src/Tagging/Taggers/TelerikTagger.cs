/*
 * Classifies fixed words in the editor's document by splitting each requested span into runs of
 * characters of the same kind and looking each run up in a word table. SimpleWordTaggerBase does
 * the splitting and tagging, a subclass supplies the table through GetWordsToClassificatoinTypes,
 * and TelerikTagger's table maps its two spellings to the identifier classification. A run mapped
 * to the comment classification tags everything from there to the end of its span.
 */
namespace Telerik.Windows.Controls.CodeEditor.Tagging.Taggers
{
    using System;
    using System.Collections.Generic;
    using Telerik.Windows.Documents.Code.Tagging;
    using Telerik.Windows.Documents.Code.Text;

    public abstract class SimpleWordTaggerBase : TaggerBase<ClassificationTag>
    {
        protected abstract Dictionary<string, ClassificationType> GetWordsToClassificatoinTypes();

        public SimpleWordTaggerBase(RadCodeEditor editor)
            : base(editor)
        {

        }

        /// <summary>
        /// Sorts characters into three kinds: whitespace (1), punctuation or symbols (2), and
        /// everything else (0). '#' is checked first so it groups with letters rather than
        /// punctuation, keeping a word like "#region" as one run.
        /// </summary>
        private static int GetCharType(char c)
        {
            if (c == '#')
            {
                return 0;
            }

            if (char.IsWhiteSpace(c))
            {
                return 1;
            }

            if (char.IsPunctuation(c) || char.IsSymbol(c))
            {
                return 2;
            }

            return 0;
        }

        private List<string> GetWords(string str)
        {
            List<string> words = new List<string>();
            // Starting at -1 makes the first character always open a new run, so the list begins
            // with an empty string; it matches no table entry and adds 0 to the running offset.
            int lastType = -1;
            int lastTypeIndex = 0;

            for (int index = 0; index < str.Length; index++)
            {
                int charType = SimpleWordTaggerBase.GetCharType(str[index]);

                if (charType != lastType)
                {
                    string word = str.Substring(lastTypeIndex, index - lastTypeIndex);
                    words.Add(word);

                    lastTypeIndex = index;
                    lastType = charType;
                }
            }

            // The final run is never closed by a change of kind inside the loop, so it is added
            // here; for "a b" the list is "", "a", " ", "b".
            string lastWord = str.Substring(lastTypeIndex, str.Length - lastTypeIndex);
            words.Add(lastWord);

            return words;
        }

        #region TaggerBase

        public override IEnumerable<TagSpan<ClassificationTag>> GetTags(NormalizedSnapshotSpanCollection spans)
        {
            TextSnapshot snapshot = this.Document.CurrentSnapshot;

            Dictionary<string, ClassificationType> wordsToClassificationType = this.GetWordsToClassificatoinTypes();

            foreach (TextSnapshotSpan snapshotSpan in spans)
            {
                string inputString = snapshotSpan.GetText();

                List<string> words = this.GetWords(inputString);

                // Runs are consecutive and cover the whole text, so adding each run's length keeps
                // startIndex at the run's absolute document offset.
                int startIndex = snapshotSpan.Start;

                foreach (var word in words)
                {                
                    ClassificationType classificationType;
                    if (wordsToClassificationType.TryGetValue(word, out classificationType))
                    {
                        TextSnapshotSpan tempSnapshotSpan;

                        if (classificationType == ClassificationTypes.Comment)
                        {
                            tempSnapshotSpan = new TextSnapshotSpan(snapshot, Span.FromBounds(startIndex, snapshotSpan.End));
                            yield return new TagSpan<ClassificationTag>(tempSnapshotSpan, new ClassificationTag(classificationType));
                            // After a comment match the rest of the span is already tagged, so
                            // later runs are skipped.
                            break;
                        }

                        tempSnapshotSpan = new TextSnapshotSpan(snapshot, new Span(startIndex, word.Length));
                        yield return new TagSpan<ClassificationTag>(tempSnapshotSpan, new ClassificationTag(classificationType));
                    }

                    startIndex += word.Length;
                }
            }
        }
        #endregion
    }

    public class TelerikTagger : SimpleWordTaggerBase
    {
        private static readonly string[] IDENTIFIERS;
        private static readonly Dictionary<string, ClassificationType> WordsToClassificationType;

        static TelerikTagger()
        {
            IDENTIFIERS = new string[] { "Telerik", "telerik" };
            WordsToClassificationType = new Dictionary<string, ClassificationType>();

            foreach (string identifier in IDENTIFIERS)
            {
                WordsToClassificationType.Add(identifier, ClassificationTypes.Identifier);
            }
        }

        public TelerikTagger(RadCodeEditor editor)
            : base(editor)
        {
        }

        protected override Dictionary<string, ClassificationType> GetWordsToClassificatoinTypes()
        {
            return WordsToClassificationType;
        }
    }
}
