namespace Telerik.BlackDragon.Common.Everlive.Configuration
{
    /// <summary>
    /// Represents account configuration element.
    /// </summary>
    public interface IAccountElement
    {
        /// <summary>
        /// Gets the relative path to account API on the server.
        /// </summary>
        string AccountPath { get; }

        /// <summary>
        /// Gets the server provisioning URL.
        /// </summary>
        string ProvisioningUrl { get; }

        /// <summary>
        /// Gets the server provisioning relative path.
        /// </summary>
        string ProvisioningPath { get; }
    }
}
