/*
 * Loads and saves user settings, offering a non-async GetSettingsOrDefault, a change event, and
 * registration of setting types under a SettingScope.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.Services
{
    public interface IUserSettingsService
    {
        Task SaveSettings();

        Task<ISettings> GetSettings();

        ISettings GetSettingsOrDefault();

        event EventHandler SettingsChanged;

        void SubscribeForSettingsTypeRegistered<T>(Action callback);

        void RegisterSettingTypes(IEnumerable<Type> types, SettingScope scope);
    }
}
