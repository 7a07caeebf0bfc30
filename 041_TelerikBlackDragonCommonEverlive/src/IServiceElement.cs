namespace Telerik.BlackDragon.Common.Everlive.Configuration
{
    /// <summary>
    /// Represents service configuration element.
    /// </summary>
    public interface IServiceElement
    {
        /// <summary>
        /// Gets the Everlive service host.
        /// </summary>
        string ServiceHost { get; }

        /// <summary>
        /// Gets the Everlive service schema.
        /// </summary>
        string ServiceSchema { get; }

        /// <summary>
        /// Gets the Everlive API version.
        /// </summary>
        byte ApiVersion { get; }
    }
}
