using System;
using Telerik.Windows.Controls.CodeEditor.Utilities;
using Telerik.Windows.Documents.Code.Text;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    /// <summary>
    /// This class represents a caret position.
    /// </summary>
    public class CaretPosition : IComparable<CaretPosition>, IEquatable<CaretPosition>, IDisposable
    {
        /// <summary>
        /// Index is the absolute offset of LineNumber and ColumnNumber. It is recomputed only when
        /// the outermost update ends, so inside a BeginUpdate/EndUpdate block it can still hold the
        /// value from before the move.
        /// </summary>
        private TextDocument document;
        /// <summary>
        /// Depth of nested BeginUpdate calls. PositionChanging fires only when the depth goes from
        /// 0 to 1. The index refresh and PositionChanged happen only when it returns to 0.
        /// </summary>
        private int beginUpdateCount;

        private int index;
        /// <summary>
        /// Column with tabs expanded by TabSize, cached at each index refresh. Line-up and
        /// line-down moves use it to keep the visual column on lines with different tab layouts.
        /// </summary>
        private int lastTrackedCharacter;
        /// <summary>
        /// Optional hook that receives the requested index and whether the move goes forward or
        /// stays put. It returns the index to use instead, or null to reject the move.
        /// </summary>
        private readonly Func<int, bool, int?> validatePosition;

        /// <summary>
        /// Gets or sets the last tracked line column.
        /// </summary>
        public int LastTrackedColumn { get; set; }


        /// <summary>
        /// Gets current document.
        /// </summary>
        public TextDocument Document
        {
            get
            {
                return this.document;
            }
        }

        /// <summary>
        /// Gets current line number.
        /// </summary>
        public int LineNumber { get; private set; }

        /// <summary>
        /// Gets current column number.
        /// </summary>
        public int ColumnNumber { get; private set; }

        /// <summary>
        /// Gets line number in a format suitable for displaying. 
        /// This is one based.
        /// </summary>
        /// <value>The display line number.</value>
        public int DisplayLineNumber
        {
            get
            {
                return this.LineNumber + 1;
            }
        }

        /// <summary>
        /// Gets column number in a format suitable for displaying. 
        /// This is one based.
        /// </summary>
        /// <value>The display column number.</value>
        public int DisplayColumnNumber
        {
            get
            {
                return this.ColumnNumber + 1;
            }
        }

        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <value>The index.</value>
        public int Index
        {
            get
            {
                return this.index;
            }
        }

        /// <summary>
        /// Gets or sets the tab size.
        /// </summary>
        public int TabSize { get; set; }

        /// <summary>
        /// Gets how this position is anchored to the document.
        /// </summary>
        /// <value>The anchoring type.</value>
        public PositionAnchoringType AnchoringType { get; private set; }

        /// <summary>
        /// Gets whether the position is anchored to the document.
        /// </summary>
        /// <value>Whether is anchored.</value>
        public bool IsAnchored
        {
            get
            {
                return this.AnchoringType != PositionAnchoringType.NoAnchoring;
            }
        }

        internal CaretPosition()
            : this(new TextDocument())
        {
        }

        /// <summary>
        /// The validator is assigned after the chained constructor has already run UpdateIndex, so
        /// it affects only later moves.
        /// </summary>
        internal CaretPosition(PositionAnchoringType anchoringType, Func<int, bool, int?> validatePosition = null)
            : this(new TextDocument(), anchoringType)
        {
            this.validatePosition = validatePosition;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CaretPosition"/> class.
        /// </summary>
        /// <param name="document">The document.</param>
        public CaretPosition(TextDocument document)
            : this(document, PositionAnchoringType.NoAnchoring)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CaretPosition"/> class.
        /// </summary>
        /// <param name="document">The document.</param>
        public CaretPosition(TextDocument document, PositionAnchoringType anchoringType)
            : this(document, 0, 0, anchoringType)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CaretPosition"/> class.
        /// </summary>
        /// <param name="document">The document.</param>
        public CaretPosition(TextDocument document, int lineNumber, int columnNumber)
            : this(document, lineNumber, columnNumber, PositionAnchoringType.NoAnchoring)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CaretPosition"/> class.
        /// </summary>
        /// <param name="position">The position.</param>
        public CaretPosition(CaretPosition position)
            : this(position, position.AnchoringType)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CaretPosition"/> class.
        /// </summary>
        /// <param name="position">The position.</param>
        public CaretPosition(CaretPosition position, PositionAnchoringType anchoringType)
            : this(position.Document, position.LineNumber, position.ColumnNumber, anchoringType)
        {
            this.LastTrackedColumn = position.LastTrackedColumn;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CaretPosition"/> class.
        /// </summary>
        /// <param name="document">The document.</param>
        public CaretPosition(TextDocument document, int lineNumber, int columnNumber, PositionAnchoringType anchoringType)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }
            if (lineNumber < 0)
            {
                throw new ArgumentOutOfRangeException("lineNumber");
            }
            if (columnNumber < 0)
            {
                throw new ArgumentOutOfRangeException("columnNumber");
            }

            // Must be set before SetDocument, because SetDocument subscribes to document edits
            // only when the position is anchored.
            this.AnchoringType = anchoringType;

            this.SetDocument(document);
            // Assigned after SetDocument, which resets line, column and index to zero.
            this.LineNumber = lineNumber;
            this.ColumnNumber = columnNumber;
            // The default of 1 is what the lastTrackedCharacter computed below uses. Callers
            // change TabSize after construction.
            this.TabSize = 1;

            // Only negative values are rejected above. The column is not clamped, so the index is
            // simply the line start plus the column.
            this.UpdateIndex();
        }



        /// <summary>
        /// Calling this with the current document returns early and keeps the position. A different
        /// document moves the edit subscription across and resets the position to the start without
        /// raising position events.
        /// </summary>
        internal void SetDocument(TextDocument document)
        {
            if (this.document == document)
            {
                return;
            }
            if (this.IsAnchored)
            {
                this.DetachFromDocumentEvents(this.document);
            }
            this.document = document;

            if (this.IsAnchored)
            {
                this.AttachToDocumentEvents(this.document);
            }

            this.LineNumber = 0;
            this.ColumnNumber = 0;
            this.index = 0;
            this.LastTrackedColumn = 0;
        }

        /// <summary>
        /// Releases all resources used by the <see cref="CaretPosition"/>.
        /// </summary>
        public void Dispose()
        {
            // After this call the position no longer follows edits. A second call finds it
            // unanchored and only resets the anchoring again.
            if (this.IsAnchored)
            {
                this.DetachFromDocumentEvents(this.document);
            }
            this.AnchoringType = PositionAnchoringType.NoAnchoring;
        }

        private void AttachToDocumentEvents(TextDocument document)
        {
            if (document != null)
            {
                document.PreviewTextContentChanged += this.Document_PreviewTextContentChanged;
            }
        }

        private void DetachFromDocumentEvents(TextDocument document)
        {
            if (document != null)
            {
                document.PreviewTextContentChanged -= this.Document_PreviewTextContentChanged;
            }
        }

        /// <summary>
        /// Raised before the edit is applied. The current index is mapped through the pending
        /// change by TranslatePosition according to AnchoringType, then applied as a normal move.
        /// </summary>
        private void Document_PreviewTextContentChanged(object sender, TextContentChangedEventArgs e)
        {
            TextChange change = e.BeforeChangeVersion.ChangeToNextVersion;

            if (this.AnchoringType == PositionAnchoringType.NoAnchoring)
            {
                return;
            }

            int newIndex = change.TranslatePosition(this.index, this.AnchoringType);

            this.MoveToIndex(newIndex);
        }

        /// <summary>
        /// Suspends the layout logic until the EndUpdate is called.
        /// </summary>
        /// <see cref="EndUpdate"/>
        public void BeginUpdate()
        {
            if (this.beginUpdateCount == 0)
            {
                this.OnPositionChanging();
            }

            this.beginUpdateCount++;
        }

        /// <summary>
        /// Resumes the layout logic.
        /// </summary>
        /// <see cref="BeginUpdate"/>
        public void EndUpdate()
        {
            this.EndUpdate(true);
        }

        /// <summary>
        /// Each call must balance one BeginUpdate. With shouldFirePositionChanged false the index
        /// is still refreshed at depth zero, but PositionChanged is not raised.
        /// </summary>
        internal void EndUpdate(bool shouldFirePositionChanged)
        {
            this.beginUpdateCount--;
            if (this.beginUpdateCount == 0)
            {
                this.UpdateIndex();

                if (shouldFirePositionChanged)
                {
                    this.OnPositionChanged();
                }
            }
        }

        /// <summary>
        /// Batches a move so nested moves raise a single changing/changed pair. If the move reports
        /// no change, PositionChanged is skipped even though PositionChanging was already raised.
        /// </summary>
        private bool ExecuteInsideBeginEndUpdate(Func<bool> method)
        {
            this.BeginUpdate();

            bool result = method();

            this.EndUpdate(result);

            return result;
        }

        /// <summary>
        /// Example: a line starting at offset 40 with column 3 gives index 43. The tab-expanded
        /// column is cached at the same time.
        /// </summary>
        private void UpdateIndex()
        {
            this.index = ConvertToIndex(this);

            TextSnapshotLine line = this.Document.CurrentSnapshot.GetLineFromLineNumber(this.LineNumber);
            this.lastTrackedCharacter = TextHelper.GetColumnNumberRespectingTabSize(line, this.ColumnNumber, this.TabSize);
        }

        /// <summary>
        /// Converts the specified <see cref="position"/> to an index in its document.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns></returns>
        public static int ConvertToIndex(CaretPosition position)
        {
            if (position == null)
            {
                throw new ArgumentNullException("position");
            }

            TextSnapshotLine line = position.document.CurrentSnapshot.GetLineFromLineNumber(position.LineNumber);
            return line.Span.Start + position.ColumnNumber;
        }

        /// <summary>
        /// Converts the specified <see cref="index"/> to a <see cref="CaretPosition"/>
        /// in the specified <see cref="document"/>.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public static CaretPosition ConvertFromIndex(TextDocument document, int index)
        {
            int lineNumber;
            int columnNumber;
            TextUtility.GetLineAndColumnNumbersFromIndex(document, index, out lineNumber, out columnNumber);

            return new CaretPosition(document, lineNumber, columnNumber);
        }

        /// <summary>
        /// Moves to the specified <see cref="position"/>.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns></returns>
        public bool MoveToPosition(CaretPosition position)
        {
            if (position == null)
            {
                throw new ArgumentNullException("position");
            }
            if (position.Document != this.Document)
            {
                throw new ArgumentException("position should belong to the same document");
            }

            bool result = this.MoveToIndex(position.Index);
            return result;
        }

        /// <summary>
        /// Moves to the specified <see cref="index"/>.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public bool MoveToIndex(int index)
        {
            return this.ExecuteInsideBeginEndUpdate(() =>
            {
                // An index equal to the snapshot length is allowed; it is the position after the
                // last character. A rejected index returns false, and only PositionChanging has
                // fired.
                if (index < 0 || index > document.CurrentSnapshot.Length)
                {
                    return false;
                }

                if (this.validatePosition != null)
                {
                    // Staying on the same index counts as moving down. Inside a batched move,
                    // Index still holds the value from before the batch started.
                    bool isMovingDown = this.Index <= index;
                    int? validatedPosition = this.validatePosition(index, isMovingDown);
                    if (validatedPosition.HasValue)
                    {
                        index = validatedPosition.Value;
                    }
                    else
                    {
                        return false;
                    }
                }

                int lineNumber;
                int columnNumber;
                TextUtility.GetLineAndColumnNumbersFromIndex(this.document, index, out lineNumber, out columnNumber);

                bool hasChanged = false;
                if (this.LineNumber != lineNumber)
                {
                    this.LineNumber = lineNumber;
                    hasChanged = true;
                }


                if (this.ColumnNumber != columnNumber)
                {
                    this.ColumnNumber = columnNumber;
                    hasChanged = true;
                }
                // Only line and column change here. The outermost EndUpdate recomputes the index
                // from them.
                return hasChanged;
            });
        }

        /// <summary>
        /// Moves to the next character.
        /// </summary>
        /// <returns></returns>
        public bool MoveToNextCharacter()
        {
            return this.ExecuteInsideBeginEndUpdate(() =>
            {
                // Index here is the value refreshed at the end of the previous completed move.
                int newIndex = this.Index + 1;
                return this.MoveToIndex(newIndex);
            });
        }

        /// <summary>
        /// Moves to the previous character.
        /// </summary>
        /// <returns></returns>
        public bool MoveToPreviousCharacter()
        {
            return this.ExecuteInsideBeginEndUpdate(() =>
            {
                int newIndex = this.Index - 1;
                return this.MoveToIndex(newIndex);
            });
        }

        /// <summary>
        /// Determines whether this position is at a word break.
        /// </summary>
        /// <remarks>
        /// Standard C# word breaks are recognized.
        /// </remarks>
        /// <returns></returns>
        public bool IsAtWordStart()
        {
            return TextUtility.IsAtWordStart(this.document, this.LineNumber, this.ColumnNumber);
        }

        /// <summary>
        /// Moves the caret to the start of the next word.
        /// </summary>
        public bool MoveToNextWord()
        {
            // Works on an unanchored copy so edits do not shift it and this position raises no
            // events until the final MoveToPosition.
            CaretPosition workingPosition = new CaretPosition(this, PositionAnchoringType.NoAnchoring);
            bool hasChanged;
            do
            {
                // The loop stops at the end of the document, where the move fails, or at the first
                // word start.
                hasChanged = workingPosition.MoveToNextCharacter();

                // This is special case needed because when EOL is a character and user is at line end,
                // we want to avoid highlighting the next word.
                if (workingPosition.ColumnNumber == 0)
                {
                    // Skips the new line's leading whitespace. On a line with none, the position
                    // stays at column 0.
                    workingPosition.MoveToHome();
                }
            }
            while (hasChanged && !workingPosition.IsAtWordStart());

            return this.MoveToPosition(workingPosition);
        }

        /// <summary>
        /// Moves the caret to the start of the previous word.
        /// </summary>
        public bool MoveToPreviousWord()
        {
            CaretPosition workingPosition = new CaretPosition(this, PositionAnchoringType.NoAnchoring);
            bool hasChanged;
            do
            {
                hasChanged = workingPosition.MoveToPreviousCharacter();
            }
            while (hasChanged && !workingPosition.IsAtWordStart());

            return this.MoveToPosition(workingPosition);
        }

        /// <summary>
        /// Moves the caret to the start of the current word.
        /// </summary>
        public bool MoveToCurrentWordStart()
        {
            // Returns false without moving when already at a word start.
            return !this.IsAtWordStart() && this.MoveToPreviousWord();
        }

        /// <summary>
        /// Moves the caret to the end of the current word.
        /// </summary>
        public bool MoveToCurrentWordEnd()
        {
            // Finds the next word start on this line, then steps back over spaces. For "int  x"
            // with the caret at 0, the next word is at 5, and stepping back over two spaces gives
            // column 3. Only ' ' is stepped over.
            CaretPosition workingPosition = new CaretPosition(this, PositionAnchoringType.NoAnchoring);
            workingPosition.MoveToNextWord();
            if (workingPosition.LineNumber != this.LineNumber)
            {
                // The next word is on another line, so nothing moves.
                return false;
            }

            TextSnapshotLine line = this.Document.CurrentSnapshot.GetLineFromLineNumber(this.LineNumber);
            string text = line.GetTextIncludingLineBreak();
            while (workingPosition.ColumnNumber > 0)
            {
                if (text[workingPosition.ColumnNumber - 1] != ' ')
                {
                    return this.MoveToPosition(workingPosition);
                }
                workingPosition.MoveToPreviousCharacter();
            }
            // Only spaces lie before the next word on this line, so the caret goes to that word's
            // start instead.
            return this.MoveToNextWord();
        }

        /// <summary>
        /// Moves to home.
        /// </summary>
        public void MoveToHome()
        {
            // Toggles between the first non-whitespace column and column 0. For "    foo", column
            // 7 goes to 4, 4 goes to 0, and 0 goes to 4. An empty or all-whitespace line treats
            // column 0 as the first visible one.
            TextSnapshotLine line = this.Document.CurrentSnapshot.GetLineFromLineNumber(this.LineNumber);
            string text = line.GetText();

            int firstVisibleCharacter = 0;
            int i;
            for (i = 0; i < text.Length; i++)
            {
                if (!char.IsWhiteSpace(text[i]))
                {
                    firstVisibleCharacter = i;
                    break;
                }
            }

            // if the caret is already in the first visible char, move to the start of the line
            if (this.ColumnNumber == firstVisibleCharacter)
            {
                this.MoveToLineStart();
                return;
            }

            CaretPosition newPosition = new CaretPosition(this.Document, this.LineNumber, firstVisibleCharacter);
            this.MoveToPosition(newPosition);
        }

        /// <summary>
        /// Moves to line start.
        /// </summary>
        public void MoveToLineStart()
        {
            TextSnapshotLine line = this.Document.CurrentSnapshot.GetLineFromLineNumber(this.LineNumber);
            this.MoveToIndex(line.Span.Start);
        }

        /// <summary>
        /// Moves to line end.
        /// </summary>
        public void MoveToLineEnd()
        {
            TextSnapshotLine line = this.Document.CurrentSnapshot.GetLineFromLineNumber(this.LineNumber);
            this.MoveToIndex(line.Span.End);
        }

        /// <summary>
        /// Moves to the specified line.
        /// </summary>
        /// <param name="lineNumber">The line number.</param>
        public void MoveToLine(int lineNumber)
        {
            if (lineNumber < 0 || lineNumber >= this.Document.CurrentSnapshot.LineCount)
            {
                throw new ArgumentOutOfRangeException("lineNumber");
            }
            // The target column is LastTrackedColumn, clamped to the line length. A tracked 12 on
            // a 5-character line lands at column 5, and the restore keeps 12 for the next line
            // move.
            int lastTrackedColumn = this.LastTrackedColumn;
            this.MoveToLineAtIndex(lineNumber, this.LastTrackedColumn);
            this.LastTrackedColumn = lastTrackedColumn;
        }

        /// <summary>
        /// Clamps to the line length without the line break, so the position never lands inside or
        /// after the break.
        /// </summary>
        private void MoveToLineAtIndex(int lineNumber, int column)
        {
            TextSnapshotLine line = this.Document.CurrentSnapshot.GetLineFromLineNumber(lineNumber);
            column = Math.Min(column, line.Span.Length);
            CaretPosition position = new CaretPosition(this.Document, lineNumber, column);
            this.MoveToPosition(position);
        }

        /// <summary>
        /// Moves the caret line up.
        /// </summary>
        public bool MoveLineUp()
        {
            // On the first line it returns false and raises no events.
            if (this.LineNumber == 0)
            {
                return false;
            }

            // Maps the cached tab-expanded column onto the target line, keeping the visual column
            // across lines with different tabs.
            int columnToSet = this.CalculateColumn(this.LineNumber - 1);

            // EndUpdate here always raises PositionChanged, even if neither move changed anything.
            this.BeginUpdate();
            this.MoveToLineAtIndex(this.LineNumber - 1, columnToSet);
            // If the validator placed the caret on a different line, this second call applies the
            // same column on that line.
            this.MoveToLineAtIndex(this.LineNumber, columnToSet);
            this.EndUpdate();

            return true;
        }

        /// <summary>
        /// Moves the caret line down.
        /// </summary>
        public bool MoveLineDown()
        {
            // On the last line it returns false and raises no events.
            if (this.LineNumber == this.Document.CurrentSnapshot.LineCount - 1)
            {
                return false;
            }

            int columnToSet = this.CalculateColumn(this.LineNumber + 1);

            this.BeginUpdate();
            this.MoveToLineAtIndex(this.LineNumber + 1, columnToSet);
            this.MoveToLineAtIndex(this.LineNumber, columnToSet);
            this.EndUpdate();
            return true;
        }

        /// <summary>
        /// Moves to the document start.
        /// </summary>
        public void MoveToStartOfDocument()
        {
            this.MoveToIndex(0);
        }

        /// <summary>
        /// Moves to the document end.
        /// </summary>
        public void MoveToEndOfDocument()
        {
            this.MoveToIndex(this.Document.CurrentSnapshot.Length);
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("[LineNumber={0}, ColumnNumber={1}]", this.LineNumber, this.ColumnNumber);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // Uses line and column only, matching ==, which ignores the document and the
            // anchoring.
            return 87 * (this.LineNumber.GetHashCode() ^ this.ColumnNumber.GetHashCode());
        }

        /// <summary>
        /// Determines whether the specified <see cref="object"/> is equal to this instance.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to this instance; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with this instance.</param>
        public override bool Equals(object obj)
        {
            CaretPosition position = obj as CaretPosition;
            if (position == null)
            {
                return false;
            }

            return this == position;
        }

        /// <summary>
        /// Determines whether the specified <see cref="other"/> is equal to this instance.
        /// </summary>
        /// <param name="other">
        /// An object to compare with this instance.
        /// </param>
        /// <returns>
        /// true if the specified object is equal to this instance; otherwise, false.
        /// </returns>
        public bool Equals(CaretPosition other)
        {
            return this == other;
        }

        /// <summary>
        /// Compares the two positions.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns></returns>
        public static bool operator ==(CaretPosition left, CaretPosition right)
        {
            // Positions with the same line and column are equal, even when they belong to
            // different documents.
            if (ReferenceEquals(left, right))
            {
                return true;
            }

            if (ReferenceEquals(left, null))
            {
                return ReferenceEquals(right, null);
            }

            if (ReferenceEquals(right, null))
            {
                return false;
            }

            return left.LineNumber == right.LineNumber && left.ColumnNumber == right.ColumnNumber;
        }

        /// <summary>
        /// Compares the two positions.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns></returns>
        public static bool operator !=(CaretPosition left, CaretPosition right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Implements the operator &lt;.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator <(CaretPosition left, CaretPosition right)
        {
            // A null left operand yields false. A non-null left operand needs a non-null right
            // one.
            if (left == null)
            {
                return false;
            }

            if (left.LineNumber < right.LineNumber)
            {
                return true;
            }
            return left.LineNumber == right.LineNumber && left.ColumnNumber < right.ColumnNumber;
        }

        /// <summary>
        /// Implements the operator &gt;.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator >(CaretPosition left, CaretPosition right)
        {
            if (left == null)
            {
                return false;
            }

            if (left.LineNumber > right.LineNumber)
            {
                return true;
            }
            return left.LineNumber == right.LineNumber && left.ColumnNumber > right.ColumnNumber;
        }

        /// <summary>
        /// Implements the operator &lt;=.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator <=(CaretPosition left, CaretPosition right)
        {
            // With a null left operand this returns true, because > returns false.
            return !(left > right);
        }

        /// <summary>
        /// Implements the operator &gt;=.
        /// </summary>
        /// <param name="left">The left.</param>
        /// <param name="right">The right.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator >=(CaretPosition left, CaretPosition right)
        {
            return !(left < right);
        }

        /// <summary>
        /// Compares the current instance with another object of the same type and returns an 
        /// integer that indicates whether the current instance precedes, follows, or occurs 
        /// in the same position in the sort order as the other object.
        /// </summary>
        /// <param name="other">An object to compare with this instance.</param>
        /// <returns>
        /// A value that indicates the relative order of the objects being compared. 
        /// The return value has these meanings: Value Meaning Less than zero 
        /// This instance precedes <see paramref="other"/> in the sort order. 
        /// Zero This instance occurs in the same position in the sort order as <see paramref="other"/>.
        /// Greater than zero This instance follows <see paramref="other"/> in the sort order. 
        /// </returns>
        public int CompareTo(CaretPosition other)
        {
            // Orders by line number, then by column.
            if (this == other)
            {
                return 0;
            }

            if (this < other)
            {
                return -1;
            }

            return 1;
        }

        private int CalculateColumn(int nextLineNumber)
        {
            TextSnapshotLine line = this.Document.CurrentSnapshot.GetLineFromLineNumber(nextLineNumber);
            // Converts the tab-expanded column from the last index refresh back into a character
            // column on the target line.
            return TextHelper.GetOriginalColumnNumberRespectingTabSize(line, this.lastTrackedCharacter, this.TabSize);
        }

        /// <summary>
        /// Occurs when the caret position is changing.
        /// </summary>
        public event EventHandler PositionChanging;

        /// <summary>
        /// Called when the caret position is about to change.
        /// </summary>
        protected virtual void OnPositionChanging()
        {
            if (this.PositionChanging != null)
            {
                this.PositionChanging(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Occurs when the caret position is changed.
        /// </summary>
        public event EventHandler PositionChanged;

        /// <summary>
        /// Called when the caret position is changed.
        /// </summary>
        protected virtual void OnPositionChanged()
        {
            if (this.PositionChanged != null)
            {
                this.PositionChanged(this, EventArgs.Empty);
            }
        }
    }
}
