namespace Telerik.BlackDragon.Common.ServiceLocation
{
    using System;

    /// <summary>
    /// Finds the services the composition holds; GetInstance throws when there is none, GetService gives null.
    /// ServiceLocatorExtensions adds the typed forms.
    /// </summary>
    public interface IServiceLocator : IServiceProvider
    {
        object GetInstance(Type serviceType);

        /// <summary>
        /// The service exported under the given contract name.
        /// </summary>
        object GetInstance(Type serviceType, string key);
    }
}
