/*
 * Editing methods make their changes through Replace, and each change reaches the history through
 * the document's TextContentChanged event. RunAsOneStep opens an UndoStep in currentStep, so every
 * change raised while it runs is added to that step; a change made outside any step becomes a step
 * of its own. Undo and Redo move steps between the two stacks and replay their TextChanges with
 * isApplyingHistory set, so the replay is not recorded again, and then restore the caret and
 * selection saved in the step. The constructor must create the layout, caret, folding manager and
 * commands before it attaches the document and registers key bindings, because both of those calls
 * use them.
 */
namespace Telerik.Windows.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using Telerik.Windows.Controls.CodeEditor.Commands;
    using Telerik.Windows.Controls.CodeEditor.Folding;
    using Telerik.Windows.Controls.CodeEditor.Implementation.Taggers;
    using Telerik.Windows.Controls.CodeEditor.Indentation;
    using Telerik.Windows.Controls.CodeEditor.Layout;
    using Telerik.Windows.Controls.CodeEditor.UI;
    using Telerik.Windows.Controls.CodeEditor.UI.IntelliPrompt;
    using Telerik.Windows.Controls.CodeEditor.UI.Layers;
    using Telerik.Windows.Documents.Code.Editor;
    using Telerik.Windows.Documents.Code.Tagging;
    using Telerik.Windows.Documents.Code.Text;
    using Telerik.Windows.Documents.Code.Utilities;
    using TextChange = Telerik.Windows.Documents.Code.Text.TextChange;

    /// <summary>
    /// A code editor: it owns the document, the caret, the selection, the foldings and the layout,
    /// runs the editing commands (each text change is one undo step) and hands the drawing to its
    /// presenter.
    /// </summary>
    [TemplatePart(Name = EditorPresenterPartName, Type = typeof(CodeEditorPresenter))]
    [TemplatePart(Name = HorizontalScrollBarPartName, Type = typeof(ScrollBar))]
    [TemplatePart(Name = VerticalScrollBarPartName, Type = typeof(ScrollBar))]
    public class RadCodeEditor : Control, ITextDocumentEditor
    {
        /// <summary>
        /// ZoomTo clamps to these bounds; values assigned straight to ScaleFactor pass through no
        /// coercion here.
        /// </summary>
        public const double MinScaleFactor = 0.3;
        public const double MaxScaleFactor = 4.0;

        /// <summary>
        /// OnApplyTemplate looks up these names in the control template; a template without them
        /// leaves the presenter null and keeps the scroll bars made in the constructor.
        /// </summary>
        private const string EditorPresenterPartName = "PART_EditorPresenter";
        private const string HorizontalScrollBarPartName = "PART_HorizontalScrollBar";
        private const string VerticalScrollBarPartName = "PART_VerticalScrollBar";

        /// <summary>
        /// TextInput, Paste and MoveSelection return early while this is true; every change raises
        /// IsReadOnlyChanged.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly", typeof(bool), typeof(RadCodeEditor), new PropertyMetadata(false, OnIsReadOnlyChanged));

        public static readonly DependencyProperty IsSelectionEnabledProperty = DependencyProperty.Register(
            "IsSelectionEnabled", typeof(bool), typeof(RadCodeEditor), new PropertyMetadata(true));

        public static readonly DependencyProperty IsCaretVisibleProperty = DependencyProperty.Register(
            "IsCaretVisible", typeof(bool), typeof(RadCodeEditor), new PropertyMetadata(true));

        /// <summary>
        /// This property, the two scroll bar visibilities and the font properties overridden in the
        /// static constructor all go to OnLayoutPropertyChanged, which raises
        /// LayoutPropertiesChanged.
        /// </summary>
        public static readonly DependencyProperty IsMonospacedProperty = DependencyProperty.Register(
            "IsMonospaced", typeof(bool), typeof(RadCodeEditor), new PropertyMetadata(false, OnLayoutPropertyChanged));

        public static readonly DependencyProperty AcceptsReturnProperty = DependencyProperty.Register(
            "AcceptsReturn", typeof(bool), typeof(RadCodeEditor), new PropertyMetadata(true));

        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.Register(
            "HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(RadCodeEditor), new PropertyMetadata(ScrollBarVisibility.Auto, OnLayoutPropertyChanged));

        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.Register(
            "VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(RadCodeEditor), new PropertyMetadata(ScrollBarVisibility.Auto, OnLayoutPropertyChanged));

        /// <summary>
        /// A default value in PropertyMetadata is one brush object shared by every editor that has
        /// not set its own.
        /// </summary>
        public static readonly DependencyProperty SelectionFillProperty = DependencyProperty.Register(
            "SelectionFill", typeof(Brush), typeof(RadCodeEditor), new PropertyMetadata(new SolidColorBrush(Color.FromArgb(0x66, 0x33, 0x99, 0xFF))));

        public static readonly DependencyProperty SelectionStrokeProperty = DependencyProperty.Register(
            "SelectionStroke", typeof(Brush), typeof(RadCodeEditor), new PropertyMetadata(new SolidColorBrush(Color.FromArgb(0xFF, 0x33, 0x99, 0xFF))));

        /// <summary>
        /// The width and height of the Size are separate horizontal and vertical scales, 1 by
        /// default; ZoomTo always sets both to the same value.
        /// </summary>
        public static readonly DependencyProperty ScaleFactorProperty = DependencyProperty.Register(
            "ScaleFactor", typeof(Size), typeof(RadCodeEditor), new PropertyMetadata(new Size(1, 1), OnScaleFactorChanged));

        /// <summary>
        /// Each stack holds whole steps, and the most recent step is on top; an undone step moves
        /// to redoStack and a redone one moves back.
        /// </summary>
        private readonly Stack<UndoStep> undoStack = new Stack<UndoStep>();
        private readonly Stack<UndoStep> redoStack = new Stack<UndoStep>();
        /// <summary>
        /// Non-null only while RunAsOneStep runs its edit; Document_TextContentChanged adds each
        /// change to it instead of pushing a new step.
        /// </summary>
        private UndoStep currentStep;
        /// <summary>
        /// True while ApplyHistory replays a step, so that the replayed changes are neither
        /// recorded nor allowed to clear redoStack.
        /// </summary>
        private bool isApplyingHistory;
        private TextDocument document;

        static RadCodeEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadCodeEditor), new FrameworkPropertyMetadata(typeof(RadCodeEditor)));
            // Overriding the metadata of the inherited font properties adds
            // OnLayoutPropertyChanged for this type, so font changes raise
            // LayoutPropertiesChanged.
            FontSizeProperty.OverrideMetadata(typeof(RadCodeEditor), new FrameworkPropertyMetadata(OnLayoutPropertyChanged));
            FontFamilyProperty.OverrideMetadata(typeof(RadCodeEditor), new FrameworkPropertyMetadata(OnLayoutPropertyChanged));
            FontWeightProperty.OverrideMetadata(typeof(RadCodeEditor), new FrameworkPropertyMetadata(OnLayoutPropertyChanged));
            FontStyleProperty.OverrideMetadata(typeof(RadCodeEditor), new FrameworkPropertyMetadata(OnLayoutPropertyChanged));
        }

        public RadCodeEditor()
        {
            TelerikLicense.Verify(this);
            this.document = new TextDocument();
            this.Properties = new CodeEditorProperties();
            // Any change of the editor properties, such as the tab size, is reported as a layout
            // change.
            this.Properties.PropertyChanged += (s, e) => this.RaiseLayoutPropertiesChanged();
            this.TaggersRegistry = new TaggersRegistry();
            this.HorizontalScrollBar = new ScrollBar { Orientation = Orientation.Horizontal };
            this.VerticalScrollBar = new ScrollBar { Orientation = Orientation.Vertical };

            // ValidatePosition is passed before FoldingManager exists, which is why
            // ValidatePosition returns the index unchanged while FoldingManager is null.
            this.CaretPosition = new CaretPosition(PositionAnchoringType.Forward, this.ValidatePosition);
            this.Selection = new Selection(this);
            this.FoldingManager = new FoldingManager(this);
            this.EditorLayout = new CodeEditorLayout(this);
            this.TextFormatDefinitions = new TextFormatDefinitionStack(this);
            this.UILayersBuilder = new UILayersBuilder();
            this.IndentProvider = new DefaultIndentProvider(this);
            // The folding tagger is the only tagger registered by default.
            this.TaggersRegistry.RegisterTagger(new FoldingTagger(this));

            this.Commands = new CodeEditorCommands(this);
            this.KeyBindings = new KeyBindingCollection(this);
            // This needs Commands created first, because the bindings read the command objects
            // from it.
            this.RegisterDefaultKeyBindings();
            this.IntelliPrompts = new CodeEditorIntelliPrompts(this);

            // Attaching comes last because it sets the caret's document, refreshes EditorLayout
            // and raises DocumentChanged, all of which need the objects built above.
            this.AttachDocument(this.document);
        }

        public event EventHandler DocumentChanging;

        public event EventHandler DocumentChanged;

        public event EventHandler<TextContentChangingEventArgs> DocumentContentChanging;

        public event EventHandler<TextContentChangedEventArgs> DocumentContentChanged;

        public event EventHandler LayoutPropertiesChanged;

        public event EventHandler FoldingChanged;

        public event EventHandler ScaleFactorChanged;

        public event EventHandler IsReadOnlyChanged;

        public event EventHandler<PreviewCodeEditorKeyEventArgs> PreviewCodeEditorKeyDown;

        public event EventHandler<CommandExecutingEventArgs> CommandExecuting;

        public event EventHandler<CommandExecutedEventArgs> CommandExecuted;

        /// <summary>
        /// Gets or sets the document. A new document drops the undo history.
        /// </summary>
        public TextDocument Document
        {
            get
            {
                return this.document;
            }

            set
            {
                // A null document throws; assigning the current document again does nothing and
                // raises no event.
                Guard.ThrowExceptionIfNull(value, "value");
                if (this.document == value)
                {
                    return;
                }

                // DocumentChanging is raised while the old document is still attached, so handlers
                // can still read it.
                var changing = this.DocumentChanging;
                if (changing != null)
                {
                    changing(this, EventArgs.Empty);
                }

                // The old document's events are dropped so that its later changes reach neither
                // the layout nor the history.
                this.DetachDocument(this.document);
                this.document = value;
                // The stored TextChanges hold offsets and text of the old document, so replaying
                // them against the new one would corrupt it.
                this.undoStack.Clear();
                this.redoStack.Clear();
                // Attaching raises DocumentChanged after the caret and layout have moved to the
                // new document.
                this.AttachDocument(value);
            }
        }

        public CaretPosition CaretPosition { get; private set; }

        public Selection Selection { get; private set; }

        public FoldingManager FoldingManager { get; private set; }

        internal CodeEditorLayout EditorLayout { get; private set; }

        public CodeEditorProperties Properties { get; private set; }

        public TextFormatDefinitionStack TextFormatDefinitions { get; private set; }

        public TaggersRegistry TaggersRegistry { get; private set; }

        public UILayersBuilder UILayersBuilder { get; set; }

        public ISmartIndentProvider IndentProvider { get; set; }

        public CodeEditorCommands Commands { get; private set; }

        public KeyBindingCollection KeyBindings { get; private set; }

        public CodeEditorIntelliPrompts IntelliPrompts { get; private set; }

        public CodeEditorPresenter EditorPresenter { get; private set; }

        public ScrollBar HorizontalScrollBar { get; private set; }

        public ScrollBar VerticalScrollBar { get; private set; }

        public InsertMode InsertMode { get; set; }

        /// <summary>
        /// Gets the visible part of the document, in document coordinates.
        /// </summary>
        public Rect Viewport
        {
            // Before a template with a presenter is applied this is Rect.Empty, which
            // MoveCaretByViewport treats as a height of zero.
            get { return this.EditorPresenter != null ? this.EditorPresenter.Viewport : Rect.Empty; }
        }

        public bool IsReadOnly
        {
            get { return (bool)this.GetValue(IsReadOnlyProperty); }
            set { this.SetValue(IsReadOnlyProperty, value); }
        }

        public bool IsSelectionEnabled
        {
            get { return (bool)this.GetValue(IsSelectionEnabledProperty); }
            set { this.SetValue(IsSelectionEnabledProperty, value); }
        }

        public bool IsCaretVisible
        {
            get { return (bool)this.GetValue(IsCaretVisibleProperty); }
            set { this.SetValue(IsCaretVisibleProperty, value); }
        }

        public bool IsMonospaced
        {
            get { return (bool)this.GetValue(IsMonospacedProperty); }
            set { this.SetValue(IsMonospacedProperty, value); }
        }

        public bool AcceptsReturn
        {
            get { return (bool)this.GetValue(AcceptsReturnProperty); }
            set { this.SetValue(AcceptsReturnProperty, value); }
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)this.GetValue(HorizontalScrollBarVisibilityProperty); }
            set { this.SetValue(HorizontalScrollBarVisibilityProperty, value); }
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get { return (ScrollBarVisibility)this.GetValue(VerticalScrollBarVisibilityProperty); }
            set { this.SetValue(VerticalScrollBarVisibilityProperty, value); }
        }

        public Brush SelectionFill
        {
            get { return (Brush)this.GetValue(SelectionFillProperty); }
            set { this.SetValue(SelectionFillProperty, value); }
        }

        public Brush SelectionStroke
        {
            get { return (Brush)this.GetValue(SelectionStrokeProperty); }
            set { this.SetValue(SelectionStrokeProperty, value); }
        }

        public Size ScaleFactor
        {
            get { return (Size)this.GetValue(ScaleFactorProperty); }
            set { this.SetValue(ScaleFactorProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (this.EditorPresenter != null)
            {
                // The presenter of an earlier template loses its owner, so only the current
                // presenter refers back to this editor.
                this.EditorPresenter.Owner = null;
            }

            // A template without scroll bar parts keeps the scroll bars created in the
            // constructor.
            this.HorizontalScrollBar = this.GetTemplateChild(HorizontalScrollBarPartName) as ScrollBar ?? this.HorizontalScrollBar;
            this.VerticalScrollBar = this.GetTemplateChild(VerticalScrollBarPartName) as ScrollBar ?? this.VerticalScrollBar;
            this.EditorPresenter = this.GetTemplateChild(EditorPresenterPartName) as CodeEditorPresenter;
            if (this.EditorPresenter != null)
            {
                this.EditorPresenter.Owner = this;
            }
        }

        /// <summary>
        /// Sets the same horizontal and vertical scale, kept within MinScaleFactor..MaxScaleFactor.
        /// </summary>
        public void ZoomTo(double scaleFactor)
        {
            // Example: 5.0 becomes 4.0, 0.1 becomes 0.3, and 1.5 stays 1.5.
            double factor = Math.Min(Math.Max(MinScaleFactor, scaleFactor), MaxScaleFactor);
            this.ScaleFactor = new Size(factor, factor);
        }

        /// <summary>
        /// Gives the position a caret may take when it moves to <paramref name="index"/>: an index
        /// inside a folded region moves to the nearest unfolded one in the direction of the move.
        /// </summary>
        public int? ValidatePosition(int index, bool isMovingForward)
        {
            if (this.FoldingManager == null)
            {
                // This path is taken when the caret calls back during construction, before
                // FoldingManager is assigned.
                return index;
            }

            return this.FoldingManager.FindNearestUnfoldedIndex(index, isMovingForward);
        }

        public Rect GetLinePartBoundingRectangle(Span span, bool cutToBaseline)
        {
            return this.EditorLayout.GetLinePartBoundingRectangle(span, cutToBaseline);
        }

        public Rect GetLineBoundingRectangleByLineNumber(int lineNumber, bool cutToBaseline)
        {
            // The line's span excludes its line break, so the rectangle covers only the line's
            // text.
            TextSnapshotLine line = this.Document.CurrentSnapshot.GetLineFromLineNumber(lineNumber);
            return this.EditorLayout.GetLinePartBoundingRectangle(line.Span, cutToBaseline);
        }

        public void RaiseLayoutPropertiesChanged()
        {
            var handler = this.LayoutPropertiesChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        internal void DoOnFoldingChanged()
        {
            // The layout is updated before FoldingChanged is raised, so handlers already see the
            // new line positions.
            this.EditorLayout.OnFoldingChanged();
            var handler = this.FoldingChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        internal void HandlePresenterKeyDown(PreviewCodeEditorKeyEventArgs e)
        {
            // Presenter key presses are only forwarded to PreviewCodeEditorKeyDown handlers here;
            // the editor itself acts on keys through KeyBindings.
            var handler = this.PreviewCodeEditorKeyDown;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Nothing in the editor acts on a released key.
        /// </summary>
        internal void HandlePresenterKeyUp(PreviewCodeEditorKeyEventArgs e)
        {
        }

        internal void OnPreviewCodeEditorMouseLeftButtonDown(PreviewCodeEditorMouseButtonEventArgs e)
        {
            // Pressing either the left or the right mouse button in the editor closes any open
            // completion or overload list.
            this.CloseIntelliPrompts();
        }

        internal void OnPreviewCodeEditorMouseRightButtonDown(PreviewCodeEditorMouseButtonEventArgs e)
        {
            this.CloseIntelliPrompts();
        }

        internal void OnCommandExecuting(CommandExecutingEventArgs e)
        {
            // Relays CommandExecuting from the command objects to handlers of the editor.
            var handler = this.CommandExecuting;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        internal void OnCommandExecuted(CommandExecutedEventArgs e)
        {
            // Relays CommandExecuted from the command objects to handlers of the editor.
            var handler = this.CommandExecuted;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// A failed command's exception goes no further: the command base has caught it, and nothing handles it.
        /// </summary>
        internal void OnCommandError(CommandErrorEventArgs e)
        {
        }

        #region Editing

        /// <summary>
        /// Types text at the caret: it replaces the selection, overwrites the following characters
        /// of the line in overwrite mode, and indents a new line as the indent provider says.
        /// </summary>
        public new void TextInput(string text)
        {
            // Null or empty text, or a read-only editor, makes no change and no undo step.
            if (this.IsReadOnly || string.IsNullOrEmpty(text))
            {
                return;
            }

            this.RunAsOneStep(() =>
            {
                // Deletion, typing and indentation all happen inside one step, so a single Undo
                // reverts all of them.
                int position = this.DeleteSelectionCore();
                Span replaced = new Span(position, 0);
                // Overwrite applies only when nothing was selected and the text has no line break.
                // Example: typing "abc" at 5 on a line whose text ends at 7 replaces 5..7, so the
                // line break is never overwritten.
                if (this.InsertMode == InsertMode.Overwrite && replaced.IsEmpty && text.IndexOf(LineBreak.NewLine) < 0)
                {
                    TextSnapshotLine line = this.Document.CurrentSnapshot.GetLineFromPosition(position);
                    replaced = Span.FromBounds(position, Math.Min(line.Span.End, position + text.Length));
                }

                this.Replace(replaced, text);
                int caretIndex = position + text.Length;

                // When the text ends with a line break, caretIndex is on the new line, and its
                // desired indentation is inserted there; the caret then moves past the inserted
                // string by that string's length.
                if (text.EndsWith(LineBreak.NewLineString, StringComparison.Ordinal) && this.IndentProvider != null)
                {
                    TextSnapshotLine newLine = this.Document.CurrentSnapshot.GetLineFromPosition(caretIndex);
                    int? indentation = this.IndentProvider.GetDesiredIndentation(newLine);
                    if (indentation.HasValue && indentation.Value > 0)
                    {
                        string indent = this.Properties.GetIndentString(indentation.Value);
                        this.Replace(new Span(caretIndex, 0), indent);
                        caretIndex += indent.Length;
                    }
                }

                this.CaretPosition.MoveToIndex(caretIndex);
            });
        }

        public void Backspace()
        {
            // With a selection this deletes the selection; otherwise it deletes the character
            // before the caret.
            this.DeleteAtCaret(false);
        }

        public void Delete()
        {
            // With a selection this deletes the selection; otherwise it deletes the character
            // after the caret.
            this.DeleteAtCaret(true);
        }

        public void DeleteWordToLeft()
        {
            // Deletes from the caret back to where MoveToPreviousWord would place it, or deletes
            // the selection if there is one.
            this.DeleteToPosition(p => p.MoveToPreviousWord());
        }

        public void DeleteWordToRight()
        {
            this.DeleteToPosition(p => p.MoveToNextWord());
        }

        /// <summary>
        /// Deletes the caret's line with its line break (the last line takes the preceding break).
        /// </summary>
        public void DeleteFullLine()
        {
            this.RunAsOneStep(() =>
            {
                TextSnapshot snapshot = this.Document.CurrentSnapshot;
                TextSnapshotLine line = snapshot.GetLineFromPosition(this.CaretPosition.Index);
                Span span = line.SpanIncludingLineBreak;
                if (span.End == snapshot.Length && line.LineNumber > 0)
                {
                    span = Span.FromBounds(snapshot.GetLineFromLineNumber(line.LineNumber - 1).Span.End, span.End);
                }

                this.Selection.Clear();
                this.Replace(span, string.Empty);
                // The caret is clamped because span.Start can lie past the shortened document.
                this.CaretPosition.MoveToIndex(Math.Min(span.Start, this.Document.CurrentSnapshot.Length));
            });
        }

        /// <summary>
        /// Indents the selected lines by one tab, or types one tab at the caret.
        /// </summary>
        public void Indent()
        {
            // The indent is the string for one TabSize.
            string indent = this.Properties.GetIndentString(this.Properties.TabSize);
            // With no selection, or a selection within one line, the indent is typed through
            // TextInput, so it replaces the selected text.
            if (!this.SelectionSpansLines())
            {
                this.TextInput(indent);
                return;
            }

            this.RunAsOneStep(() =>
            {
                // GetSelectedLines is a list built from the snapshot before any edit. Going from
                // the last line to the first keeps the start offsets of the earlier lines valid
                // while text is inserted after them.
                foreach (TextSnapshotLine line in this.GetSelectedLines().Reverse())
                {
                    this.Replace(new Span(line.Span.Start, 0), indent);
                }
            });
        }

        /// <summary>
        /// Removes one tab (or up to TabSize spaces) from the start of the caret's or the selected lines.
        /// </summary>
        public void Unindent()
        {
            this.RunAsOneStep(() =>
            {
                // Lines are processed from last to first so that removing text from one line does
                // not shift the start offsets of the lines still to be done.
                foreach (TextSnapshotLine line in this.GetSelectedLines().Reverse())
                {
                    string text = line.GetText();
                    int count = 0;
                    // A leading tab removes only that tab; otherwise up to TabSize spaces are
                    // removed. Example with TabSize 4: six leading spaces lose four, two leading
                    // spaces lose two, and a line starting with a space and then a tab loses only
                    // the space.
                    if (text.Length > 0 && text[0] == '\t')
                    {
                        count = 1;
                    }
                    else
                    {
                        while (count < text.Length && count < this.Properties.TabSize && text[count] == ' ')
                        {
                            count++;
                        }
                    }

                    if (count > 0)
                    {
                        this.Replace(new Span(line.Span.Start, count), string.Empty);
                    }
                }
            });
        }

        public void Undo()
        {
            // Each call moves at most one step; with an empty undo stack nothing happens.
            this.ApplyHistory(this.undoStack, this.redoStack, true);
        }

        public void Redo()
        {
            // Redo is possible only until a new change is recorded, since recording a change
            // clears redoStack.
            this.ApplyHistory(this.redoStack, this.undoStack, false);
        }

        /// <summary>
        /// Copies the selection, or the caret's whole line when nothing is selected.
        /// </summary>
        public void Copy()
        {
            // With nothing selected, the caret's line with its break is stored as a full line;
            // Paste reads that back through its isFullLine flag.
            if (this.Selection.IsEmpty)
            {
                TextSnapshotLine line = this.Document.CurrentSnapshot.GetLineFromPosition(this.CaretPosition.Index);
                ClipboardEx.SetFullLine(null, line.GetTextIncludingLineBreak());
            }
            else
            {
                ClipboardEx.SetText(null, this.Selection.GetSelectedText());
            }
        }

        public void Cut()
        {
            this.Copy();
            // Each branch deletes in its own step; Copy changes no text.
            if (this.Selection.IsEmpty)
            {
                this.DeleteFullLine();
            }
            else
            {
                this.RunAsOneStep(() => this.CaretPosition.MoveToIndex(this.DeleteSelectionCore()));
            }
        }

        /// <summary>
        /// Pastes the clipboard text; a copied full line goes in above the caret's line.
        /// </summary>
        public void Paste()
        {
            bool isFullLine;
            // Line breaks are sanitized before the text is inserted.
            string text = TextUtility.SanitizeNewLines(ClipboardEx.GetText(null, out isFullLine));
            if (string.IsNullOrEmpty(text) || this.IsReadOnly)
            {
                return;
            }

            // A full line goes in at the start of the caret's line. Example: caret at 10, line
            // start 8, text length 6: the text is inserted at 8 and the caret moves to 16, so it
            // stays at the same column of its line, which has now moved down.
            if (isFullLine && this.Selection.IsEmpty)
            {
                this.RunAsOneStep(() =>
                {
                    int caretIndex = this.CaretPosition.Index;
                    int lineStart = this.Document.CurrentSnapshot.GetLineFromPosition(caretIndex).Span.Start;
                    this.Replace(new Span(lineStart, 0), text);
                    this.CaretPosition.MoveToIndex(caretIndex + text.Length);
                });
                return;
            }

            // Insert mode is forced for the paste and restored in finally, even if TextInput
            // throws, so pasted text never overwrites characters.
            InsertMode mode = this.InsertMode;
            this.InsertMode = InsertMode.Insert;
            try
            {
                this.TextInput(text);
            }
            finally
            {
                this.InsertMode = mode;
            }
        }

        public void SelectAll()
        {
            this.Selection.SelectAll();
        }

        /// <summary>
        /// Opens the completion list at the caret.
        /// </summary>
        public void CompleteCode()
        {
            // Nothing happens when no completion window exists.
            if (this.IntelliPrompts.CompletionListWindow != null)
            {
                this.IntelliPrompts.CompletionListWindow.Show();
            }
        }

        public void ToggleInsertMode()
        {
            this.InsertMode = this.InsertMode == InsertMode.Insert ? InsertMode.Overwrite : InsertMode.Insert;
        }

        public void PageUp()
        {
            this.MoveCaretByViewport(-1);
        }

        public void PageDown()
        {
            this.MoveCaretByViewport(1);
        }

        /// <summary>
        /// Moves (or, with <paramref name="shouldClearSelections"/> false, copies) the selected text
        /// to the drop position and selects it there.
        /// </summary>
        public void MoveSelection(CaretPosition dropPosition, bool shouldClearSelections)
        {
            // A drop inside the selection itself, an empty selection or a read-only editor makes
            // no change.
            if (this.IsReadOnly || this.Selection.IsEmpty || this.Selection.ContainsPosition(dropPosition, true))
            {
                return;
            }

            // The text and spans are captured before the step starts, because Selection.Clear
            // would empty them.
            string text = this.Selection.GetSelectedText();
            int dropIndex = dropPosition.Index;
            List<Span> spans = this.Selection.SelectedSpans.ToList();

            this.RunAsOneStep(() =>
            {
                if (shouldClearSelections)
                {
                    this.Selection.Clear();
                    // Spans are deleted from the last to the first, and each span ending at or
                    // before the drop point moves the drop point back by its length. Example:
                    // selection 2..5 and drop at 10 delete three characters, and the text goes in
                    // at 7.
                    foreach (Span span in spans.OrderByDescending(s => s.Start))
                    {
                        this.Replace(span, string.Empty);
                        if (span.End <= dropIndex)
                        {
                            dropIndex -= span.Length;
                        }
                    }
                }

                this.Replace(new Span(dropIndex, 0), text);
                // The inserted text becomes the selection, with the caret at its end.
                this.Selection.Select(new Span(dropIndex, text.Length));
                this.CaretPosition.MoveToIndex(dropIndex + text.Length);
            });
        }

        #endregion

        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (RadCodeEditor)d;
            var handler = editor.IsReadOnlyChanged;
            if (handler != null)
            {
                handler(editor, EventArgs.Empty);
            }
        }

        private static void OnLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The check skips the event until the constructor has created EditorLayout.
            var editor = d as RadCodeEditor;
            if (editor != null && editor.EditorLayout != null)
            {
                editor.RaiseLayoutPropertiesChanged();
            }
        }

        private static void OnScaleFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (RadCodeEditor)d;
            var handler = editor.ScaleFactorChanged;
            if (handler != null)
            {
                handler(editor, EventArgs.Empty);
            }
        }

        private void AttachDocument(TextDocument newDocument)
        {
            // Called from the constructor and from the Document setter; the caret and the layout
            // follow the new document before DocumentChanged is raised.
            newDocument.TextContentChanging += this.Document_TextContentChanging;
            newDocument.TextContentChanged += this.Document_TextContentChanged;
            this.CaretPosition.SetDocument(newDocument);
            this.EditorLayout.DoOnDocumentChanged();

            var changed = this.DocumentChanged;
            if (changed != null)
            {
                changed(this, EventArgs.Empty);
            }
        }

        private void DetachDocument(TextDocument oldDocument)
        {
            // Without this, edits to a replaced document would still update this editor's layout
            // and history.
            oldDocument.TextContentChanging -= this.Document_TextContentChanging;
            oldDocument.TextContentChanged -= this.Document_TextContentChanged;
        }

        private void Document_TextContentChanging(object sender, TextContentChangingEventArgs e)
        {
            var handler = this.DocumentContentChanging;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Every change, from the editor or from code, updates the layout and the foldings; a
        /// change from code also clears the redo list and joins the undo history.
        /// </summary>
        private void Document_TextContentChanged(object sender, TextContentChangedEventArgs e)
        {
            // The layout and the foldings are updated first, so the history and
            // DocumentContentChanged handlers see them current.
            this.EditorLayout.OnDocumentContentChanged(e);
            this.FoldingManager.OnDocumentContentChanged(e);

            if (!this.isApplyingHistory)
            {
                // Any new change that is not a replay invalidates the steps that could be redone.
                this.redoStack.Clear();
                if (this.currentStep != null)
                {
                    // The change from the previous snapshot version to the next is the TextChange
                    // that Undo reverses.
                    this.currentStep.Changes.Add(e.BeforeChangeVersion.ChangeToNextVersion);
                }
                else
                {
                    // Outside RunAsOneStep the state is taken after the change has happened, and
                    // After equals Before, so undo and redo both restore the caret and selection
                    // as they were just after it.
                    var step = new UndoStep(new CodeEditorHistoryState(this));
                    step.Changes.Add(e.BeforeChangeVersion.ChangeToNextVersion);
                    step.After = step.Before;
                    this.undoStack.Push(step);
                }
            }

            var handler = this.DocumentContentChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void Replace(Span span, string text)
        {
            // Every edit goes through the document, so each change is recorded by
            // Document_TextContentChanged and not here.
            this.Document.Replace(span, text);
        }

        /// <summary>
        /// Runs an edit so that all its changes form one undo step, with the caret and selection
        /// before and after it.
        /// </summary>
        private void RunAsOneStep(Action edit)
        {
            // A call made while a step is open joins that step instead of starting its own.
            if (this.currentStep != null)
            {
                edit();
                return;
            }

            // Before is taken before the edit runs, so Undo can restore the caret and selection as
            // they were.
            var step = new UndoStep(new CodeEditorHistoryState(this));
            this.currentStep = step;
            try
            {
                edit();
            }
            finally
            {
                // finally clears currentStep even if the edit throws, and any changes it already
                // made are still pushed as a step. An edit that changed nothing pushes no step.
                this.currentStep = null;
                if (step.Changes.Count > 0)
                {
                    step.After = new CodeEditorHistoryState(this);
                    this.undoStack.Push(step);
                }
            }
        }

        private void ApplyHistory(Stack<UndoStep> from, Stack<UndoStep> to, bool isUndo)
        {
            if (from.Count == 0)
            {
                return;
            }

            UndoStep step = from.Pop();
            this.isApplyingHistory = true;
            try
            {
                // Undo replays the changes last to first, putting each change's old text back over
                // its new span; Redo replays them first to last, putting the new text over the old
                // span. Each replay therefore meets the document in the state that change left or
                // expects.
                IEnumerable<TextChange> changes = isUndo ? step.Changes.AsEnumerable().Reverse() : step.Changes;
                foreach (TextChange change in changes)
                {
                    if (isUndo)
                    {
                        this.Replace(change.NewSpan, change.OldText);
                    }
                    else
                    {
                        this.Replace(change.OldSpan, change.NewText);
                    }
                }
            }
            finally
            {
                // The flag is cleared in finally, so a failed replay does not stop later changes
                // from being recorded.
                this.isApplyingHistory = false;
            }

            // The step goes to the other stack only after a complete replay.
            this.RestoreState(isUndo ? step.Before : step.After);
            to.Push(step);
        }

        private void RestoreState(CodeEditorHistoryState state)
        {
            // Saved indices are clamped to the current length, since the document may be shorter
            // than when the state was taken.
            int length = this.Document.CurrentSnapshot.Length;
            this.Selection.Clear();
            // A saved state with equal start and end means there was no selection, so only the
            // caret is restored.
            if (state.SelectionStartIndex != state.SelectionEndIndex)
            {
                this.Selection.Mode = state.SelectionMode;
                this.Selection.Select(
                    Span.FromBounds(Math.Min(state.SelectionStartIndex, length), Math.Min(state.SelectionEndIndex, length)),
                    state.IsSelectionReversed);
            }

            this.CaretPosition.MoveToIndex(Math.Min(state.CaretPositionIndex, length));
        }

        /// <summary>
        /// Deletes the selected spans and returns where the caret goes: the start of the first one,
        /// or the caret when nothing is selected.
        /// </summary>
        private int DeleteSelectionCore()
        {
            if (this.Selection.IsEmpty)
            {
                return this.CaretPosition.Index;
            }

            // Spans are sorted by descending start, so deleting later spans first keeps earlier
            // offsets valid. Example: spans 8..10 and 2..4 are deleted in that order, and 2 is
            // returned.
            List<Span> spans = this.Selection.SelectedSpans.OrderByDescending(s => s.Start).ToList();
            this.Selection.Clear();
            foreach (Span span in spans)
            {
                // This method does not open a step itself; each caller wraps it in RunAsOneStep.
                this.Replace(span, string.Empty);
            }

            return spans.Count > 0 ? spans[spans.Count - 1].Start : this.CaretPosition.Index;
        }

        private void DeleteAtCaret(bool forward)
        {
            if (!this.Selection.IsEmpty)
            {
                this.RunAsOneStep(() => this.CaretPosition.MoveToIndex(this.DeleteSelectionCore()));
                return;
            }

            // Without a selection, forward deletes the character after the caret and backward the
            // one before it.
            this.DeleteToPosition(p => forward ? p.MoveToNextCharacter() : p.MoveToPreviousCharacter());
        }

        private void DeleteToPosition(Func<CaretPosition, bool> move)
        {
            if (!this.Selection.IsEmpty)
            {
                this.RunAsOneStep(() => this.CaretPosition.MoveToIndex(this.DeleteSelectionCore()));
                return;
            }

            // The move is tried on a copy, so the real caret moves only after the text is deleted;
            // using disposes the copy.
            using (var target = new CaretPosition(this.CaretPosition))
            {
                // A move that fails or stays in place, such as Backspace at the document start,
                // deletes nothing.
                if (!move(target) || target.Index == this.CaretPosition.Index)
                {
                    return;
                }

                // Ordering the two indices lets one span serve both directions, and the caret ends
                // at its start.
                int start = Math.Min(target.Index, this.CaretPosition.Index);
                int end = Math.Max(target.Index, this.CaretPosition.Index);
                this.RunAsOneStep(() =>
                {
                    this.Replace(Span.FromBounds(start, end), string.Empty);
                    this.CaretPosition.MoveToIndex(start);
                });
            }
        }

        private bool SelectionSpansLines()
        {
            // Decides between Indent typing a tab and indenting whole lines.
            return !this.Selection.IsEmpty && this.Selection.StartPosition.LineNumber != this.Selection.EndPosition.LineNumber;
        }

        private IEnumerable<TextSnapshotLine> GetSelectedLines()
        {
            TextSnapshot snapshot = this.Document.CurrentSnapshot;
            int first = this.CaretPosition.LineNumber;
            int last = first;
            if (!this.Selection.IsEmpty)
            {
                first = this.Selection.StartPosition.LineNumber;
                last = this.Selection.EndPosition.LineNumber;
                if (last > first && this.Selection.EndPosition.ColumnNumber == 0)
                {
                    last--;
                }
            }

            // The list is built now, from the current snapshot, so callers keep these lines while
            // they edit.
            return Enumerable.Range(first, last - first + 1).Select(snapshot.GetLineFromLineNumber).ToList();
        }

        private void MoveCaretByViewport(int direction)
        {
            double height = this.Viewport.IsEmpty ? 0 : this.Viewport.Height;
            Point point = this.EditorLayout.GetPointFromPosition(this.CaretPosition);
            // Example: a caret at y 50 with a viewport 300 high goes to y 350 on PageDown and to 0
            // on PageUp.
            point.Y = Math.Max(0, point.Y + (direction * height));
            CaretPosition target = this.EditorLayout.GetPositionFromPoint(point);
            // Without a viewport, or without a position at the point, the caret instead moves by
            // up to 20 lines and stops early at either end of the document.
            if (height == 0 || target == null)
            {
                target = new CaretPosition(this.CaretPosition);
                for (int i = 0; i < 20; i++)
                {
                    if (direction < 0 ? !target.MoveLineUp() : !target.MoveLineDown())
                    {
                        break;
                    }
                }
            }

            this.CaretPosition.MoveToPosition(target);
        }

        private void CloseIntelliPrompts()
        {
            // Both lists are closed when they exist.
            if (this.IntelliPrompts == null)
            {
                return;
            }

            if (this.IntelliPrompts.CompletionListWindow != null)
            {
                this.IntelliPrompts.CompletionListWindow.Close();
            }

            if (this.IntelliPrompts.OverloadListWindow != null)
            {
                this.IntelliPrompts.OverloadListWindow.Close();
            }
        }

        private void RegisterDefaultKeyBindings()
        {
            // Arrow, Home, End and Page keys drive MoveCaretCommand with a CaretMovementType
            // parameter; the Ctrl variants move by word or to either end of the document.
            ICommand move = this.Commands.MoveCaretCommand;
            this.KeyBindings.RegisterCommandOrShiftOrAlt(move, Key.Left, ModifierKeys.None, CaretMovementType.MoveToPreviousCharacter);
            this.KeyBindings.RegisterCommandOrShiftOrAlt(move, Key.Right, ModifierKeys.None, CaretMovementType.MoveToNextCharacter);
            this.KeyBindings.RegisterCommandOrShiftOrAlt(move, Key.Up, ModifierKeys.None, CaretMovementType.MoveLineUp);
            this.KeyBindings.RegisterCommandOrShiftOrAlt(move, Key.Down, ModifierKeys.None, CaretMovementType.MoveLineDown);
            this.KeyBindings.RegisterCommandOrShift(move, Key.PageUp, ModifierKeys.None, CaretMovementType.MovePageUp);
            this.KeyBindings.RegisterCommandOrShift(move, Key.PageDown, ModifierKeys.None, CaretMovementType.MovePageDown);
            this.KeyBindings.RegisterCommandOrShift(move, Key.Home, ModifierKeys.None, CaretMovementType.MoveToHome);
            this.KeyBindings.RegisterCommandOrShift(move, Key.End, ModifierKeys.None, CaretMovementType.MoveToLineEnd);
            this.KeyBindings.RegisterCommandOrShift(move, Key.Left, ModifierKeys.Control, CaretMovementType.MoveToPreviousWord);
            this.KeyBindings.RegisterCommandOrShift(move, Key.Right, ModifierKeys.Control, CaretMovementType.MoveToNextWord);
            this.KeyBindings.RegisterCommandOrShift(move, Key.Home, ModifierKeys.Control, CaretMovementType.MoveToStartOfDocument);
            this.KeyBindings.RegisterCommandOrShift(move, Key.End, ModifierKeys.Control, CaretMovementType.MoveToEndOfDocument);

            this.KeyBindings.RegisterCommand(this.Commands.BackspaceCommand, Key.Back);
            // Backspace works the same with or without Shift.
            this.KeyBindings.RegisterCommand(this.Commands.BackspaceCommand, Key.Back, ModifierKeys.Shift);
            this.KeyBindings.RegisterCommand(this.Commands.DeleteCommand, Key.Delete);
            this.KeyBindings.RegisterCommandWithCtrlOrApple(this.Commands.DeleteWordToLeftCommand, Key.Back);
            this.KeyBindings.RegisterCommandWithCtrlOrApple(this.Commands.DeleteWordToRightCommand, Key.Delete);
            this.KeyBindings.RegisterCommandWithCtrlOrApplePlusShift(this.Commands.DeleteFullLineCommand, Key.L);
            // Tab indents and Shift+Tab unindents through the commands that call Indent and
            // Unindent.
            this.KeyBindings.RegisterCommand(this.Commands.IndentCommand, Key.Tab);
            this.KeyBindings.RegisterCommand(this.Commands.UnindentCommand, Key.Tab, ModifierKeys.Shift);
            this.KeyBindings.RegisterCommandWithCtrlOrApple(this.Commands.UndoCommand, Key.Z);
            this.KeyBindings.RegisterCommandWithCtrlOrApple(this.Commands.RedoCommand, Key.Y);
            this.KeyBindings.RegisterCommandWithCtrlOrApple(this.Commands.CutCommand, Key.X);
            this.KeyBindings.RegisterCommandWithCtrlOrApple(this.Commands.CopyCommand, Key.C);
            this.KeyBindings.RegisterCommandWithCtrlOrApple(this.Commands.PasteCommand, Key.V);
            this.KeyBindings.RegisterCommandWithCtrlOrApple(this.Commands.SelectAllCommand, Key.A);
            this.KeyBindings.RegisterCommandWithCtrlOrApple(this.Commands.CodeCompletionCommand, Key.Space);
            this.KeyBindings.RegisterCommand(this.Commands.ToggleInsertModeCommand, Key.Insert);
        }

        /// <summary>
        /// The changes of one edit with the caret and selection before and after it.
        /// </summary>
        private class UndoStep
        {
            /// <summary>
            /// Before is taken when the step starts; After is set when RunAsOneStep ends, or is
            /// made equal to Before for a change made outside any step.
            /// </summary>
            public UndoStep(CodeEditorHistoryState before)
            {
                this.Before = before;
                this.Changes = new List<TextChange>();
            }

            public CodeEditorHistoryState Before { get; private set; }

            public CodeEditorHistoryState After { get; set; }

            /// <summary>
            /// Changes are in the order they were applied, which ApplyHistory relies on to replay
            /// them.
            /// </summary>
            public List<TextChange> Changes { get; private set; }
        }
    }
}
