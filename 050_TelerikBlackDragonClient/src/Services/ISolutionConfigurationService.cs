namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// A service used when activating a new solution configuration (Debug | Release) 
    /// </summary>
    public interface ISolutionConfigurationService
    {
        /// <summary>
        /// Activates the passed configuration
        /// </summary>
        /// <param name="configuration">The configuration name</param>
        void ActivateConfiguration(string configuration);
    }
}
