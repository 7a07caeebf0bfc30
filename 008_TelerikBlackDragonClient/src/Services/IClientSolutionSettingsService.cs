/*
 * Reads and saves the solution-level user settings asynchronously, and lets callers register a
 * callback for when settings type T is registered.
 */
using System;
using System.Dynamic;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.Services
{
    public interface IClientSolutionSettingsService
    {
        Task<ISettings> GetSolutionUserSettingsAsync();
        Task SaveSolutionUserSettings(ISettings settings);

        void SubscribeForSettingsTypeRegistered<T>(Action callback);
    }
}
