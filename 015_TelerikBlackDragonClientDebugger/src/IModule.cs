namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    /// <summary>
    /// Represents diagnostic module.
    /// </summary>
    public interface IModule : IDebugObject
    {
        /// <summary>
        /// Represent unique id
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Represents full module name
        /// </summary>
        string FullName { get; }

        /// <summary>
        /// Represents short module name
        /// </summary>
        string ShortName { get; }

        /// <summary>
        /// Represents the order at which modules were loaded
        /// </summary>
        int LoadOrder { get; }

        /// <summary>
        /// The document holding this module's script.
        /// </summary>
        IDocument Document { get; }
    }
}
