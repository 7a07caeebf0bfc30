namespace Telerik.Windows.Controls.CodeEditor.UI.Input
{
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Lets an input method editor (IME) send its composed text to the caret text box: the input
    /// method is switched on for the box whenever it takes keyboard focus.
    /// </summary>
    internal class ImeSupport
    {
        private readonly CaretTextBox owner;

        public ImeSupport(CaretTextBox owner)
        {
            this.owner = owner;
            InputMethod.SetIsInputMethodEnabled(owner, true);
            InputMethod.SetPreferredImeState(owner, InputMethodState.DoNotCare);
            owner.GotKeyboardFocus += this.Owner_GotKeyboardFocus;
        }

        private void Owner_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            InputMethod.Current.ImeState = InputMethodState.DoNotCare;
        }
    }
}
