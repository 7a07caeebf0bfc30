namespace Telerik.BlackDragon.Common.ServiceLocation
{
    using System;

    /// <summary>
    /// Finds the services the composition holds; GetInstance throws when there is none, TryGetInstance says so.
    /// </summary>
    public interface IServiceLocator : IServiceProvider
    {
        T GetInstance<T>();

        /// <summary>
        /// The service exported under the given contract name.
        /// </summary>
        T GetInstance<T>(string key);

        object GetInstance(Type serviceType);

        bool TryGetInstance<T>(out T instance);

        /// <summary>
        /// The service, or null when there is none.
        /// </summary>
        T GetService<T>();
    }
}
