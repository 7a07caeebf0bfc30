namespace Telerik.BlackDragon.Common.ServiceLocation
{
    /// <summary>
    /// The process-wide service locator, set by the bootstrapper that composed the program.
    /// </summary>
    public static class ServiceLocator
    {
        public static IServiceLocator Current { get; set; }
    }
}
