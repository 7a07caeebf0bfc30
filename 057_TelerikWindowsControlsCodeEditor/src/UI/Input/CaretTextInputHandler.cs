/*
 * Forwards text typed at the caret to the editor that owns the presenter, after filtering it.
 * Input is dropped when there is no owner, the owner is read-only, or it has no document; line
 * breaks are normalized and removed entirely when the owner does not accept returns, and nothing
 * is sent if no text remains.
 */
namespace Telerik.Windows.Controls.CodeEditor.UI.Input
{
    using System;
    using Telerik.Windows.Documents.Code.Text;

    internal class CaretTextInputHandler
    {
        private readonly CodeEditorPresenter presenter;
        private readonly Caret caret;

        public CaretTextInputHandler(CodeEditorPresenter presenter, Caret caret)
        {
            this.presenter = presenter;
            this.caret = caret;

            this.caret.TextInserted += this.CaretUI_TextInserted;            
        }

        private void CaretUI_TextInserted(object sender, TextInsertedEventArgs e)
        {
            if (this.presenter.Owner == null || this.presenter.Owner.IsReadOnly || this.presenter.Owner.Document == null)
            {
                return;
            }

            string text = e.Text;
            
            text = TextUtility.SanitizeNewLines(text);
            if (!this.presenter.Owner.AcceptsReturn)
            {
                text = text.Replace(LineBreak.NewLineString, string.Empty);
            }

            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            
            this.presenter.Owner.TextInput(text);
        }
    }
}
