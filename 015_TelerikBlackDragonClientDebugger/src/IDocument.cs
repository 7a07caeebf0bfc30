/*
 * Ties a script's text to the module it belongs to.
 */
using Telerik.BlackDragon.Client.Mobile;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    public interface IDocument : IDebugObject
    {
        IModule Module { get; }

        string Script { get; }
    }
}
