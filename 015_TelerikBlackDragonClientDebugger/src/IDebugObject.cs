namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    /// <summary>
    /// Base for model objects; Data carries an implementation-specific payload.
    /// </summary>
    public interface IDebugObject
    {
        /// <summary>
        /// Represents custom data which belongs to the interface
        /// </summary>
        object Data { get; }
    }
}
