using System;

namespace Telerik.BlackDragon.Client
{
    public static class ServiceProviderExtensions
    {
        /// <summary>
        /// Returns the service registered under <typeparamref name="T"/>, or null if there is none.
        /// </summary>
        public static T GetService<T>(this IServiceProvider serviceProvider)
            where T : class
        {
            return serviceProvider.GetService(typeof(T)) as T;
        }

        /// <summary>
        /// Asks the provider for the service registered under <typeparamref name="TService"/> and
        /// returns it as <typeparamref name="TInterface"/>, or null if it is missing or of another type.
        /// </summary>
        public static TInterface GetService<TInterface, TService>(this IServiceProvider serviceProvider)
            where TInterface : class
        {
            return serviceProvider.GetService(typeof(TService)) as TInterface;
        }
    }
}
