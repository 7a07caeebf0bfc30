using System.Collections.Generic;
using System.Windows.Input;
using Telerik.BlackDragon.Client.CommandModel;

namespace Telerik.BlackDragon.Client.UI
{
    /// <summary>
    /// Allows for mapping and creating key bindings.
    /// </summary>
    public interface IKeyBindingsService
    {
        /// <summary>
        /// Creates a key bindings collection based on the specified command.
        /// </summary>
        /// <param name="command">Command to use for obtaining the key bindings.</param>
        IEnumerable<InputBinding> CreateKeyBindings(Command command);

        /// <summary>
        /// Attempts to create a key bindings collection based on the specified command and retrieves the key bindings if created.
        /// </summary>
        /// <param name="command">Command to use for obtaining the key bindings.</param>
        /// <param name="keyBindings">Created key bindings if any.</param>
        /// <returns>True if key bindings were found and created; false otherwise.</returns>
        bool TryCreateKeyBindings(Command command, out IEnumerable<InputBinding> keyBindings);
    }
}
