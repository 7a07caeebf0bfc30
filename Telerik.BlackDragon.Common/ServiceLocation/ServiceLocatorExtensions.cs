namespace Telerik.BlackDragon.Common.ServiceLocation
{
    /// <summary>
    /// The typed forms of the service locator's lookups.
    /// </summary>
    public static class ServiceLocatorExtensions
    {
        public static T GetInstance<T>(this IServiceLocator serviceLocator)
        {
            return (T)serviceLocator.GetInstance(typeof(T));
        }

        public static T GetInstance<T>(this IServiceLocator serviceLocator, string key)
        {
            return (T)serviceLocator.GetInstance(typeof(T), key);
        }

        /// <summary>
        /// The service, or the default of T when there is none.
        /// </summary>
        public static T GetService<T>(this IServiceLocator serviceLocator)
        {
            var service = serviceLocator.GetService(typeof(T));
            return service is T ? (T)service : default(T);
        }

        public static bool TryGetInstance<T>(this IServiceLocator serviceLocator, out T instance)
        {
            var service = serviceLocator.GetService(typeof(T));
            instance = service is T ? (T)service : default(T);
            return service is T;
        }
    }
}
