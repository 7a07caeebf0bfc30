namespace Telerik.Windows.Documents.Code.Utilities
{
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Controls.CodeEditor.UI;

    /// <summary>
    /// A popup of the code editor shown at the caret (completion list, overload list). It sees
    /// the editor's keys before the editor does and closes on Escape.
    /// </summary>
    public abstract class IntelliPromptBase : Popup
    {
        protected IntelliPromptBase(RadCodeEditor editor)
        {
            Guard.ThrowExceptionIfNull(editor, "editor");
            this.Editor = editor;
            this.PlacementTarget = editor;
            this.Placement = PlacementMode.Relative;
            this.StaysOpen = false;
            editor.PreviewCodeEditorKeyDown += this.HandleCodeEditorKeyDown;
        }

        public RadCodeEditor Editor { get; private set; }

        /// <summary>
        /// Gets whether the popup is open.
        /// </summary>
        public new bool IsVisible
        {
            get { return this.IsOpen; }
        }

        /// <summary>
        /// Opens the popup below the caret.
        /// </summary>
        public void Show()
        {
            this.Reset();
            if (this.Editor.EditorPresenter != null)
            {
                var caretPoint = this.Editor.EditorPresenter.GetViewPointFromPosition(this.Editor.CaretPosition);
                this.HorizontalOffset = caretPoint.X;
                this.VerticalOffset = caretPoint.Y + (this.Editor.FontSize * this.Editor.ScaleFactor.Height * 1.5);
            }

            this.IsOpen = true;
        }

        public void Close()
        {
            this.IsOpen = false;
        }

        protected virtual void HandleCodeEditorKeyDown(object sender, PreviewCodeEditorKeyEventArgs e)
        {
            if (this.IsVisible && e.Key == Key.Escape)
            {
                this.Close();
                e.OriginalArgs.Handled = true;
            }
        }

        protected virtual void Reset()
        {
        }
    }
}
