/*
 * Carries text about to be entered; a handler may replace Text or set Handled.
 */
using System;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    public class PreviewCodeEditorInputEventArgs : EventArgs
    {
        public string Text { get; set; }

        public bool Handled { get; set; }

        public PreviewCodeEditorInputEventArgs( string text )
        {
            this.Text = text;
        }
    }
}
