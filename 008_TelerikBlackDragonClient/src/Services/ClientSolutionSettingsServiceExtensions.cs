/*
 * Both public methods go through WithSolutionUserSettingsAsync. It waits for the service to call
 * back once TSettings is registered, then fetches the solution user settings and runs a callback.
 * Finally it completes a TaskCompletionSource, which carries the result or error into the returned
 * Task. Load passes the typed section to an Action. Modify passes it to a predicate and saves the
 * whole settings object only when the predicate returns true.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.Services
{
    public static class ClientSolutionSettingsServiceExtensions
    {
        public static Task LoadSolutionUserSettingsAsync<TSettings>(this IClientSolutionSettingsService service, Action<TSettings> callback)
        {
            // The lambda contains no await, so it runs synchronously. An exception from Get or
            // from the callback still faults the returned task.
            return service.WithSolutionUserSettingsAsync<TSettings>(async (settings) =>
            {
                TSettings typedSettings = settings.Get<TSettings>();
                callback(typedSettings);
            });
        }

        public static Task ModifySolutionUserSettingsAsync<TSettings>(this IClientSolutionSettingsService service, Predicate<TSettings> callback)
        {
            return service.WithSolutionUserSettingsAsync<TSettings>(async (settings) =>
            {
                TSettings typedSettings = settings.Get<TSettings>();
                // Returning false skips the save, so changes made to typedSettings are kept in
                // memory only.
                if (callback(typedSettings) == true) 
                {
                    await service.SaveSolutionUserSettings(settings).ConfigureAwait(false);
                }
            });
        }

        private static Task WithSolutionUserSettingsAsync<TSettings>(this IClientSolutionSettingsService service, Func<ISettings, Task> callback)
        {
            // The returned task completes only from inside the registration callback; until the
            // service invokes it, callers stay waiting.
            TaskCompletionSource source = new TaskCompletionSource();

            service.SubscribeForSettingsTypeRegistered<TSettings>(async () =>
            {
                try
                {
                    ISettings settings = await service.GetSolutionUserSettingsAsync().ConfigureAwait(false);
                    await callback(settings).ConfigureAwait(false);
                    source.SetResult(null);
                }
                catch (Exception ex)
                {
                    // Any failure while fetching, in the callback or while saving is routed into
                    // the returned task here.
                    source.SetException(ex);
                }
            });

            return source.Task;
        }
    }
}
