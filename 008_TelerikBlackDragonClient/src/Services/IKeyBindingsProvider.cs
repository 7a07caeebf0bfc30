using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.CommandModel;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Provides static keyboard shortcuts for commands.
    /// </summary>
    [InheritedExport]
    public interface IKeyBindingsProvider
    {
        /// <summary>
        /// Returns the shortcut strings for a command, empty when it has none.
        /// </summary>
        IEnumerable<string> GetKeyBindings(Command command);
    }
}
