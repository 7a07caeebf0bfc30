namespace Telerik.BlackDragon.Common.Everlive.Configuration
{
    /// <summary>
    /// Represents configuration section for connection to the Backend Services.
    /// </summary>
    public interface IEverliveSection
    {
        /// <summary>
        /// Read-only view of the section; implementations return the element instances, which may
        /// hold unset optional attributes.
        /// </summary>
        IServiceElement ServiceElement { get; }
        IAccountElement AccountElement { get; }
        IPortalElement PortalElement { get; }
    }
}
