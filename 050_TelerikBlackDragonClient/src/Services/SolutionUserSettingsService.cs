/*
 * Keeps the per-user settings of the open solution in memory, loads them from and writes them to
 * XML streams, and hands them out once a solution has opened. Only setting types registered with
 * solution scope are handled, and their registrations are read afresh from the type registry each
 * time settings are created, read or written. Callers of GetSolutionUserSettingsAsync wait on a
 * completion source that is completed when a solution opens; when it closes, that source is
 * replaced and the settings reset to defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Services.Implementation;
using Telerik.BlackDragon.Client.Services.SolutionListener;
using Telerik.BlackDragon.Common.Extensions;
using Telerik.BlackDragon.Common.Settings;
using Telerik.BlackDragon.Common.Settings.Implementations;
using Telerik.BlackDragon.Common.Tasks;
using TaskCompletionSource = System.Threading.Tasks.TaskCompletionSource;

namespace Telerik.BlackDragon.Client.Services
{
    [Export(typeof(ISolutionUserSettingsHandler))]
    [Export(typeof(IClientSolutionSettingsService))]
    internal class SolutionUserSettingsService : IClientSolutionSettingsService, ISolutionUserSettingsHandler, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Holds the callbacks added through SubscribeForSettingsTypeRegistered and is told about
        /// new registrations and solution-scope synchronization.
        /// </summary>
        private readonly SettingsSubscriptionStorage subscriptionStorage = new SettingsSubscriptionStorage();

        /// <summary>
        /// Not completed until a solution opens; replaced with a fresh, uncompleted source each
        /// time one closes.
        /// </summary>
        private TaskCompletionSource settingsSource = new TaskCompletionSource();
        private ISettings solutionSettings = new SettingsImplementation();

        [Import]
        public ISettingsTypeRegistry SettingsTypeRegistry { get; set; }

        [Import]
        public ISettingsStorageProvider SettingsStorageProvider { get; set; }

        [Import]
        public ISolutionListenerService SolutionListenerService { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public void OnImportsSatisfied()
        {
            this.SettingsTypeRegistry.TypeRegistered += this.OnSettingsTypeRegistered;
            this.SolutionListenerService.AfterOpenSolution += this.OnAfterOpenSolution;
            this.SolutionListenerService.AfterCloseSolution += this.OnAfterCloseSolution;

            // Types already registered before these imports were satisfied are handled here; later
            // ones arrive through TypeRegistered.
            var typeRegistrations = this.GetSupportedSettingsTypes();
            this.RegisterSettingsTypes(typeRegistrations);
        }

        public async Task<ISettings> GetSolutionUserSettingsAsync()
        {
            // Waits until a solution has opened, then returns whatever settings object is current
            // at that moment, which OnLoadSettings or SaveSolutionUserSettings may have replaced.
            await this.settingsSource.Task.OnDefaultScheduler();
            return this.solutionSettings;
        }

        public Task SaveSolutionUserSettings(ISettings solutionSettings)
        {
            // Only replaces the in-memory object; nothing is written until OnSaveSettings is
            // called with a stream.
            this.solutionSettings = solutionSettings;
            return TaskHelpers.Completed();
        }

        public void SubscribeForSettingsTypeRegistered<TSettings>(Action settingsCallback)
        {
            this.subscriptionStorage.AddSubscription<TSettings>(settingsCallback);
        }

        public void OnLoadSettings(Stream settingsStream)
        {
            try
            {
                this.solutionSettings = this.DeserializeSolutionSettings(settingsStream);
            }
            catch (Exception ex)
            {
                // Any deserialization failure is logged and replaced by defaults for the
                // solution-scope types.
                this.solutionSettings = this.CreateDefaultSettings();
                this.Logger.LogException(ex);
            }
        }

        public void OnSaveSettings(Stream settingsStream)
        {
            try
            {
                this.SerializeSolutionSettings(settingsStream, this.solutionSettings);
            }
            catch (Exception ex)
            {
                // Write failures are only logged; the in-memory settings stay as they were.
                this.Logger.LogException(ex);
            }
        }

        private void OnSettingsTypeRegistered(object sender, EventArgs<TypeRegistration> eventArgs)
        {
            var typeRegistration = eventArgs.Value;

            // Registrations of other scopes are ignored here.
            if (typeRegistration.SettingScope == SettingScope.Solution)
            {
                this.RegisterSettingsTypes(typeRegistration);
            }
        }

        private void OnAfterOpenSolution(object sender, EventArgs eventArgs)
        {
            // Completing the source releases callers waiting in GetSolutionUserSettingsAsync.
            this.settingsSource.SetResult();

            //Settings are available only after the solution has opened.
            this.subscriptionStorage.OnSettingsSynchronized(SettingScope.Solution);
        }

        private void OnAfterCloseSolution(object sender, EventArgs eventArgs)
        {
            // A new uncompleted source makes later GetSolutionUserSettingsAsync callers wait for
            // the next solution to open.
            this.settingsSource = new TaskCompletionSource();
            this.solutionSettings = this.CreateDefaultSettings();
        }

        private ISettings DeserializeSolutionSettings(Stream settingsStream)
        {
            // An empty stream, Length 0, is treated as no saved settings and yields defaults
            // instead of an XML parse error.
            if (settingsStream.Length <= 0)
            {
                return this.CreateDefaultSettings();
            }

            // A null XmlResolver keeps the reader from resolving external resources referenced by
            // the XML.
            using (var xmlReader = new XmlTextReader(settingsStream) { XmlResolver = null })
            {
                var typeRegistrations = this.GetSupportedSettingsTypes();
                return this.SettingsStorageProvider.DeserializeSettings(xmlReader, typeRegistrations);
            }
        }

        private void SerializeSolutionSettings(Stream settingsStream, ISettings solutionSettings)
        {
            using (var xmlTextWriter = new XmlTextWriter(settingsStream, Encoding.UTF8))
            {
                var typeRegistrations = this.GetSupportedSettingsTypes();
                this.SettingsStorageProvider.SerializeSettings(xmlTextWriter, solutionSettings, typeRegistrations);
            }
        }

        private ISettings CreateDefaultSettings()
        {
            var typeRegistrations = this.GetSupportedSettingsTypes();
            return typeRegistrations.CreateDefaultSettings();
        }

        private void RegisterSettingsTypes(params TypeRegistration[] typeRegistrations)
        {
            this.RegisterSettingsTypes(typeRegistrations.AsEnumerable());
        }

        private void RegisterSettingsTypes(IEnumerable<TypeRegistration> typeRegistrations)
        {
            // Builds defaults for just the given registrations and hands the current solution
            // settings to OverwriteSettings before notifying subscribers of those types.
            var newSolutionSetting = typeRegistrations.CreateDefaultSettings();

            newSolutionSetting.OverwriteSettings(this.solutionSettings);

            this.subscriptionStorage.OnSettingsTypeRegistered(typeRegistrations);
        }

        private IEnumerable<TypeRegistration> GetSupportedSettingsTypes()
        {
            return this.SettingsTypeRegistry.RegisteredTypes.Where(typeRegistration => typeRegistration.SettingScope == SettingScope.Solution);
        }
    }
}
