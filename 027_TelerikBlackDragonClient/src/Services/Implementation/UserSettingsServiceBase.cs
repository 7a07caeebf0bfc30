using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.Services.Implementation
{
    /// <summary>
    /// Base class for impplementing a settings service
    /// </summary>
    public abstract class UserSettingsServiceBase : IUserSettingsService, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Collects callbacks registered per settings type; they are run by ProcessSubscriptions
        /// after types register and after user settings finish loading.
        /// </summary>
        private readonly SettingsSubscriptionStorage subscriptionStorage = new SettingsSubscriptionStorage();

        /// <summary>
        /// Gets or sets the settings storage provider.
        /// </summary>
        /// <value>
        /// The settings storage provider.
        /// </value>
        [Import]
        public ISettingsStorageProvider SettingsStorageProvider { get; set; }

        /// <summary>
        /// Gets or sets the client storage settings provider.
        /// </summary>
        /// <value>
        /// The client storage settings provider.
        /// </value>
        [Import]
        public ISettingsTypeRegistry SettingsTypeRegistry { get; set; }

        /// <summary>
        /// Gets the user settings.
        /// </summary>
        /// <value>
        /// The settings.
        /// </value>
        protected ISettings userSettings;

        /// <summary>
        /// Completed only at the end of LoadSettingsAsync; awaiting it makes callers wait until
        /// userSettings has been assigned. The subclass swaps in a new instance on logout, so this
        /// field must stay reassignable.
        /// </summary>
        protected TaskCompletionSource settingsLoadedCompletionSource = new TaskCompletionSource();

        /// <summary>
        /// Occurs when any of the settings of the current logged in user change.
        /// </summary>
        public event EventHandler SettingsChanged;

        /// <summary>
        /// Gets the user settings.
        /// </summary>
        /// <value>
        /// The user settings.
        /// </value>
        public async Task<ISettings> GetSettings()
        {
            // Reads the field at the time of the call, so a caller that starts waiting before a
            // logout waits on the old source, not the new one.
            await this.settingsLoadedCompletionSource.Task;

            return this.userSettings;
        }

        /// <summary>
        /// Loads the user settings.
        /// Called from the webcontrolview core to 
        /// force loading the user settins as web settings types 
        /// are loaded here, because errors are sometimes thrown during initialization of the views
        /// </summary>
        /// <returns>The user settings</returns>
        protected abstract Task<ISettings> LoadSettingsCore();

        /// <summary>
        /// Gets the settings or the default ones.
        /// </summary>
        /// <returns></returns>
        public ISettings GetSettingsOrDefault()
        {
            // IsCompleted is the only sign that userSettings is assigned; before the first load
            // finishes, a fresh default set is built on each call instead.
            if (this.settingsLoadedCompletionSource.Task.IsCompleted)
            {
                return this.userSettings;
            }

            return SettingsExtensions.CreateDefaultSettings(this.UserSettingTypes);
        }

        /// <summary>
        /// Saves the settings.
        /// </summary>
        public abstract Task SaveSettings();

        /// <summary>
        /// Subscribes for setting registered.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public void SubscribeForSettingsTypeRegistered<T>(Action callback)
        {
            this.subscriptionStorage.AddSubscription<T>(callback);
        }

        /// <summary>
        /// Gets the types that should be saved in the user settings and available for registration from ViewModels etc.
        /// </summary>
        protected IEnumerable<TypeRegistration> UserSettingTypes
        {
            // Lazily filtered on every enumeration, so types registered later are included the
            // next time this is read.
            get { return this.SettingsTypeRegistry.RegisteredTypes.Where(IsUserSettingType); }
        }

        /// <summary>
        /// Determines whether the specified type registration is a user setting.
        /// </summary>
        /// <param name="typeRegistration">The type registration.</param>
        /// <returns></returns>
        private static bool IsUserSettingType(TypeRegistration typeRegistration)
        {
            return typeRegistration.SettingScope == SettingScope.User;
        }

        /// <summary>
        /// Registers the setting types.
        /// </summary>
        /// <param name="types">The types.</param>
        /// <param name="scope">The scope.</param>
        public void RegisterSettingTypes(IEnumerable<Type> types, SettingScope scope)
        {
            foreach (var type in types)
            {
                this.SettingsTypeRegistry.RegisterType(new TypeRegistration(type, scope));
            }
        }

        /// <summary>
        /// Registers the types.
        /// </summary>
        /// <param name="newSettingTypes">The new setting types.</param>
        private void RegisterTypes(IEnumerable<TypeRegistration> newSettingTypes)
        {
            // Subscribers are told about every new registration, of any scope, before the user
            // settings learn of the user-scoped ones.
            this.subscriptionStorage.OnSettingsTypeRegistered(newSettingTypes);

            var userSettingTypes = newSettingTypes.Where(IsUserSettingType);

            // Called from OnImportsSatisfied, which may run before any load, so this depends on
            // userSettings already holding an object at that point.
            this.userSettings.RegisterTypes(userSettingTypes, this.SettingsStorageProvider);
            // Runs after both the notification and the registration, so callbacks see the new
            // types already in userSettings.
            this.subscriptionStorage.ProcessSubscriptions();
        }

        /// <summary>
        /// Called when imports are satisfied.
        /// </summary>
        public virtual void OnImportsSatisfied()
        {
            this.RegisterTypes(this.SettingsTypeRegistry.RegisteredTypes);
            // Types registered after composition go through the same path one at a time; the
            // handler is never removed, so it lives as long as the registry.
            this.SettingsTypeRegistry.TypeRegistered += (s, e) => this.RegisterTypes(new[] { e.Value });
        }

        /// <summary>
        /// Loads the settings async.
        /// </summary>
        protected async void LoadSettingsAsync()
        {
            // Any null from LoadSettingsCore, including every load failure caught there, falls
            // back to defaults, so userSettings is never left null here.
            this.userSettings = await this.LoadSettingsCore() ?? this.UserSettingTypes.CreateDefaultSettings();
            this.subscriptionStorage.OnSettingsSynchronized(SettingScope.User);
            this.subscriptionStorage.ProcessSubscriptions();
            this.RaiseSettingsChanged();
            // Must stay last so waiters in GetSettings resume only after subscriptions and
            // SettingsChanged have run. SetResult throws if the same source is completed twice,
            // for example when both the startup check and a LoggedIn event trigger a load before a
            // logout replaces it.
            this.settingsLoadedCompletionSource.SetResult();
        }

        /// <summary>
        /// Raises the settings changed.
        /// </summary>
        protected void RaiseSettingsChanged()
        {
            // Raise the settings changed event
            this.SettingsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
