/*
 * Contract for keyboard handling: list the command wrappers that match a key event, and handle
 * key-down.
 */
namespace Telerik.Windows.Controls.Data
{
    using System.Collections.Generic;
    using System.Windows.Input;


    public interface IKeyboardCommandExecutor
    {
        List<DelegateCommandWrapper> ProvideCommandsForKey(KeyEventArgs args);

        void HandleKeyDown(KeyEventArgs args);
    }
}
