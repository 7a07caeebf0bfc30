using Telerik.Windows.Controls.CodeEditor.UI.Input;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace Telerik.Windows.Controls.CodeEditor.UI
{
    /// <summary>
    /// Represents a hidden text box employed to capture keyboard input and generate events for the main editor.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class CaretTextBox : Control
    {
        /// <summary>
        /// Milliseconds to wait for more text input before single-character text is raised.
        /// </summary>
        private static readonly int TEXT_INPUT_INTERVAL = 25;
        private readonly ImeSupport imeSupport;
        private readonly DispatcherTimer textInputTimer;

        /// <summary>
        /// The setter is private; every change runs through OnTextChanged, which decides when text
        /// is raised.
        /// </summary>
        public string Text
        {
            get
            {
                return text;
            }
            private set
            {
                if (text != value)
                {
                    text = value;
                    this.OnTextChanged();
                }
            }
        }

        internal RadCodeEditor Editor { get; set; }

        private string text;

        /// <summary>
        /// Initializes a new instance of the <see cref="CaretTextBox"/> class.
        /// </summary>
        public CaretTextBox()
        {
            // Must be focusable to receive keyboard and IME text input.
            this.Focusable = true;
            this.imeSupport = new ImeSupport(this);
            this.textInputTimer = new DispatcherTimer();
            this.textInputTimer.Interval = TimeSpan.FromMilliseconds(TEXT_INPUT_INTERVAL);
            this.textInputTimer.Tick += TextInputTimer_Tick;
        }


        private void TextInputTimer_Tick(object sender, EventArgs e)
        {
            this.textInputTimer.Stop();
            // Everything accumulated during the interval is raised as one insertion, then the
            // buffer is emptied.
            OnTextInserted(this, new TextInsertedEventArgs(Text));
            ClearText();
        }

        /// <summary>
        /// Override the left mouse button event handler to prevent the text box stealing focus from the editor.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            // Leaving the event unhandled after the base call lets the mouse-up keep routing to
            // ancestors.
            e.Handled = false;
        }

        /// <summary>
        /// Override the text input event handler to append any received text. Text is not fiddled with but it is assumed that it is already processed by the keymap.
        /// </summary>
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            // Only the first character is checked: input starting with escape (27) or backspace
            // (8) is dropped, as is null or empty text.
            if (!string.IsNullOrEmpty(e.Text) && e.Text[0] != 27 
                    && e.Text[0] != 8 /* backspace character without <C-h> or <BS> */)
            {
                // Appending merges every text input that arrives within the interval into one
                // insertion.
                Text += e.Text;
            }
        }

        /// <summary>
        /// Raise an event when the Text property has been changed.
        /// </summary>
        private void OnTextChanged()
        {
            /*
               We may have been sent something that mapped to more than one command,
               if there was a line break in the text.
            */
            if (Text.Contains("\r") || Text.Contains("\n") || Text.Contains(" "))
            {
                /*
                   Raise the event immediately, as we need to make sure that we handle the expected
                   text input event before the user starts typing again.
                */
                OnTextInserted(this, new TextInsertedEventArgs(Text));
                ClearText();
            }
            else if (!textInputTimer.IsEnabled)
            {
                /*
                   If we only have a single character in the Text property, we might have a character
                   from the keymap with empty Text or just a regular key press. To get IME to work,
                   we need to delay raising the text inserted event to give the text input event a
                   chance to update the Text property with a multi-character string 
                */
                this.textInputTimer.Start();
            }
        }

        private void ClearText()
        {
            // Empty rather than null, so the Contains checks in OnTextChanged never receive a null
            // string.
            this.Text = String.Empty;
        }

        /// <summary>
        /// Raised when the control has entered changed text.
        /// </summary>
        public event EventHandler<TextInsertedEventArgs> TextInserted;

        /// <summary>
        /// Raises the <see cref="E:TextInserted"/> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Telerik.Windows.Controls.CodeEditor.UI.Input.TextInsertedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnTextInserted(object sender, TextInsertedEventArgs e)
        {
            // Copying the handler to a local keeps an unsubscribe between the check and the call
            // from nulling the delegate.
            EventHandler<TextInsertedEventArgs> handler = this.TextInserted;
            if (handler != null)
            {
                handler(sender, e);
            }
        }
    }
}
