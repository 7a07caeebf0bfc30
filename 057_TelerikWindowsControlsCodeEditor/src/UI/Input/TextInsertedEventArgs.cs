/*
 * Carries the text inserted at the caret to TextInserted handlers; the text is set once, at
 * construction.
 */
namespace Telerik.Windows.Controls.CodeEditor.UI.Input
{
    using System;

    public class TextInsertedEventArgs : EventArgs
    {
        public string Text
        {
            get;
            private set;
        }

        public TextInsertedEventArgs(string text)
        {
            this.Text = text;
        }
    }
}
