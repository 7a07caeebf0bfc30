/*
 * Editor-level event arguments for key previews and mouse clicks, raised through ICodeEditor.
 */
using System.Windows;
using System.Windows.Input;

namespace Telerik.BlackDragon.Client.UI.Editor
{
    public class PreviewKeyEventArgs : System.EventArgs
    {
        public PreviewKeyEventArgs(Key key)
        {
            Key = key;
        }

        /// <summary>
        /// The key that sent the event.
        /// </summary>
        public Key Key { get; private set; }

        /// <summary>
        /// Whether the caller has handled the event.
        /// </summary>
        public bool Handled { get; set; }
    }

    /// <summary>
    /// MouseButton and MouseButtonState here resolve to the enums declared in this namespace
    /// alongside ICodeEditor, not to the System.Windows.Input types. This is because names in the
    /// enclosing namespace take precedence over using directives. Point is System.Windows.Point.
    /// </summary>
    public class MouseButtonEventArgs : System.EventArgs
    {
        public MouseButtonEventArgs(
            int clickCount, 
            MouseButton changedButton,
            MouseButtonState buttonState,
            Point position)
        {
            ClickCount = clickCount;
            ChangedButton = changedButton;
            ButtonState = buttonState;
            Position = position;
        }

        public int ClickCount { get; private set; }

        public MouseButton ChangedButton { get; private set; }

        public Point Position { get; private set; }

        public MouseButtonState ButtonState { get; private set; }
    }
}
