/*
 * Adds helpers to IUserSettingsService for reading one typed setting, either awaited or from the
 * default settings, and for subscribing to changes. AttachToSettingsUpdates returns a handle that
 * hooks SettingsChanged, fetches the current settings once straight away, and fetches them again
 * on each change. It passes each result to the callback until the handle is disposed.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.Services
{
    public static class UserSettingsServiceExtensions
    {
        public static async Task<T> GetSetting<T>(this IUserSettingsService service)
        {
            var settings = await service.GetSettings();
            return settings.Get<T>();
        }

        public static T GetSettingOrDefault<T>(this IUserSettingsService service)
        {
            var settings = service.GetSettingsOrDefault();
            return settings.Get<T>();
        }

        public static IDisposable AttachToSettingsUpdates(this IUserSettingsService service, Action<ISettings> updateCallback)
        {
            return new SettingsUpdatesHandle(service, updateCallback);
        }

        private class SettingsUpdatesHandle : IDisposable
        {
            private readonly IUserSettingsService service;
            private readonly Action<ISettings> updateCallback;

            public SettingsUpdatesHandle(IUserSettingsService service, Action<ISettings> updateCallback)
            {
                this.service = service;
                this.updateCallback = updateCallback;
                this.service.SettingsChanged += this.OnSettingsChanged;

                // Starts an initial fetch so the callback gets the current settings without
                // waiting for a change; the constructor returns before that fetch completes.
                this.UpdateAsync();
            }

            /// <summary>
            /// Each call fetches fresh settings and hands them to the callback, so the callback
            /// runs once per change event plus once at attach.
            /// </summary>
            private async void UpdateAsync()
            {
                var update = await this.service.GetSettings();
                this.updateCallback(update);
            }

            private void OnSettingsChanged(object sender, EventArgs e)
            {
                this.UpdateAsync();
            }

            /// <summary>
            /// Only unsubscribes from SettingsChanged, so a fetch already in progress can still
            /// invoke the callback after Dispose.
            /// </summary>
            public void Dispose()
            {
                this.service.SettingsChanged -= this.OnSettingsChanged;
            }
        }
    }
}
