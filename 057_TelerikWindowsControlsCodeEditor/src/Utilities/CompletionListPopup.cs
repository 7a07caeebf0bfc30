/*
 * Hooks a completion list presenter into the editor as a popup. Key presses reach
 * HandleCodeEditorKeyDown before the editor does, and each document change refilters the list
 * while the popup is open. Committing and filtering both use GetWordBeforeCaret, which finds the
 * run of letters, digits and underscores that ends at the caret.
 */
namespace Telerik.Windows.Documents.Code.Utilities
{
    using System.Windows.Input;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.CodeEditor.UI;
    using Telerik.Windows.Documents.Code.Text;

    /// <summary>
    /// The completion list of the code editor. Up and Down move the selection, Enter and Tab replace
    /// the word before the caret with the selected item, and typing filters the list by that word.
    /// </summary>
    public class CompletionListPopup : IntelliPromptBase
    {
        /// <summary>
        /// Created once; it is the popup's content and is also exposed through Presenter.
        /// </summary>
        private readonly CompletionListPresenter completionListPresenter;

        public CompletionListPopup(RadCodeEditor codeEditor)
            : base(codeEditor)
        {
            this.completionListPresenter = new CompletionListPresenter();
            this.Child = this.completionListPresenter;
            codeEditor.DocumentContentChanged += this.Editor_DocumentContentChanged;
        }

        public CompletionListPresenter Presenter
        {
            get
            {
                return this.completionListPresenter;
            }
        }

        protected override void HandleCodeEditorKeyDown(object sender, PreviewCodeEditorKeyEventArgs e)
        {
            // Keys are handled only while the popup is open and no earlier handler has taken the
            // key.
            if (this.IsVisible && !e.OriginalArgs.Handled)
            {
                switch (e.Key)
                {
                    case Key.Down:
                        this.Presenter.IncreaseSelectedIndex();
                        e.OriginalArgs.Handled = true;
                        break;
                    case Key.Up:
                        this.Presenter.DecreaseSelectedIndex();
                        e.OriginalArgs.Handled = true;
                        break;
                    case Key.Enter:
                    case Key.Tab:
                        if (this.Presenter.SelectedItem != null)
                        {
                            this.CommitSelectedItem();
                            e.OriginalArgs.Handled = true;
                        }

                        // Enter or Tab with nothing selected closes the list but leaves the key
                        // unhandled, so the editor still receives it.
                        this.Close();
                        break;
                }
            }

            // The base call still closes the popup on Escape.
            base.HandleCodeEditorKeyDown(sender, e);
        }

        /// <summary>
        /// Walks back from the caret over letters, digits and '_'. For "foo.ba" with the caret at
        /// 6, it stops at the '.' and returns the span 4 to 6, "ba". When the caret is at 0 or
        /// after a space, the span is empty.
        /// </summary>
        private Span GetWordBeforeCaret()
        {
            int caretIndex = this.Editor.CaretPosition.Index;
            string text = this.Editor.Document.CurrentSnapshot.GetText();
            int start = caretIndex;
            while (start > 0 && (char.IsLetterOrDigit(text[start - 1]) || text[start - 1] == '_'))
            {
                start--;
            }

            return Span.FromBounds(start, caretIndex);
        }

        private void CommitSelectedItem()
        {
            string insertionText = this.Presenter.SelectedItem.InsertionText;
            Span word = this.GetWordBeforeCaret();
            // The partial word is selected first so that the inserted text takes its place instead
            // of following it.
            this.Editor.Selection.Select(word);
            this.Editor.TextInput(insertionText);
        }

        private void Editor_DocumentContentChanged(object sender, TextContentChangedEventArgs e)
        {
            // While the popup is closed no filtering happens, so edits made then leave the list as
            // it was.
            if (this.IsVisible)
            {
                this.Presenter.Filter(this.Editor.Document.CurrentSnapshot.GetText(this.GetWordBeforeCaret()));
            }
        }
    }
}
