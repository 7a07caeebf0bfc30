/*
 * Editor control contract. It exposes its document, caret, selection and viewport, and raises
 * input and focus events. It also performs clipboard, selection and folding commands and converts
 * between text locations and view points. The completion service and adornment layers are reached
 * through it, and it is disposable.
 */
using System;
using System.Windows;
using Telerik.BlackDragon.Client.Documents;
using Telerik.BlackDragon.Client.Text;

namespace Telerik.BlackDragon.Client.UI.Editor
{
    public interface ICodeEditor : IDisposable
    {
        /// <summary>
        /// Event that occurs when the currently selected text changes.
        /// </summary>
        event EventHandler SelectionChanged;

        event EventHandler EscapePressed;

        /// <summary>
        /// Handlers can set Handled on the arguments to mark the key as consumed.
        /// </summary>
        event EventHandler<PreviewKeyEventArgs> PreviewKeyDown;

        event EventHandler<MouseButtonEventArgs> MouseUp;

        event EventHandler<EventArgs<bool>> IsKeyboardFocusWithinChanged;

        Rect Viewport { get; }
        
        TextLocation CaretPosition { get; }

        TextSpan CurrentWordSpan { get; }

        TextSpan Selection { get; }

        int CaretOffset { get; }

        double LineHeight { get; }

        double CharWidth { get; }

        bool IsReadOnly { get; }

        bool IsKeyboardFocusWithin { get; }

        object Element { get; }

        ICodeCompletionService CodeCompletionService { get; }

        /// <summary>
        /// Settable, so one editor can be switched to a different document.
        /// </summary>
        ICodeDocument Document { get; set; }

        void Select(TextSpan span);

        void SelectAndFocus(TextSpan span);

        void Focus();

        void Copy();

        void Paste();

        void Cut();

        void SelectAll();

        void DeleteLine();

        void ToggleAllFoldingRegions();

        void ToggleCurrentFoldingRegion();

        Point GetAbsoluteViewPoint(TextLocation location);

        Point GetViewPoint(TextLocation location);

        Rect GetBoundingRect(TextSpan textSpan);
        
        TextLocation GetTextLocationFromPoint(Point mousePosition);

        IAdornmentLayer GetAdornmentLayer(string layerName);
    }

    /// <summary>
    /// Button state and button identity used by MouseButtonEventArgs in place of the WPF enums with
    /// the same names.
    /// </summary>
    public enum MouseButtonState
    {
        Released,
        Pressed
    }

    public enum MouseButton
    {
        Left,
        Middle,
        Right,
        XButton1,
        XButton2
    }
}
