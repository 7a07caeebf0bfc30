/*
 * Runs AnalyticsService with its configuration provider against fakes. User settings carry the
 * given TrackFeatureUsage, remote configuration returns the given account code for any section
 * value, and local settings report every SaveSetting to a callback. TrackAsync tracks one feature,
 * then reads the service's private monitor by reflection and returns what it queued. The test
 * calls it three times with one shared counter of saved settings.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using EQATEC.Analytics.Monitor;
using Telerik.BlackDragon.Client.Analytics;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Settings;
using Telerik.BlackDragon.Tests.Fakes;
using Telerik.Ice.Client.Configuration;
using Xunit;

namespace Telerik.BlackDragon.Tests.Analytics
{
    /// <summary>
    /// Usage tracking hands a feature to the monitor only when the user's settings allow it and an account code is
    /// configured; the installation keeps one id.
    /// </summary>
    public class AnalyticsServiceTests
    {
        private static async Task<string[]> TrackAsync(bool? trackFeatureUsage, string accountCode, Action<object> saved)
        {
            var userSettings = Answers<ISettings>.With(call => new AnalyticsSettings { TrackFeatureUsage = trackFeatureUsage });
            // Every getter of the remote general section answers accountCode.
            var remote = Answers<IRemoteSections>.With(call => Answers<IRemoteGeneralSection>.With(get => accountCode));
            var catalog = new TypeCatalog(
                typeof(AnalyticsService),
                typeof(FilteringDirectoryCatalog).Assembly.GetType("Telerik.BlackDragon.Client.Analytics.AnalyticsConfigurationProvider", true));
            using (var container = new CompositionContainer(catalog))
            {
                container.ComposeExportedValue(Answers<IUserSettingsService>.With(call => call.MethodName == "GetSettings" ? Task.FromResult(userSettings) : null));
                container.ComposeExportedValue(Answers<IConfigurationService>.With(call => call.MethodName == "GetRemoteSectionsAsync" ? Task.FromResult(remote) : null));
                // Only SaveSetting reaches the callback, with its first argument; every call
                // returns null.
                container.ComposeExportedValue(Answers<ILocalSettingsService>.With(call => { if (call.MethodName == "SaveSetting") saved(call.GetArg(0)); return null; }));
                container.ComposeExportedValue(Answers<ILogger>.Nothing());
                var service = (AnalyticsService)container.GetExportedValue<IAnalyticsService>();

                await service.TrackFeatureUsageAsync("Build", "Cloud");

                // The monitor is a private field, so it is read by reflection; a null monitor
                // gives an empty list.
                var monitor = (AnalyticsMonitorFactory.AnalyticsMonitor)typeof(AnalyticsService)
                    .GetField("analyticsMonitor", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(service);
                return monitor == null ? new string[0] : monitor.Queued.ToArray();
            }
        }

        [Fact]
        public async Task AFeatureIsHandedToTheMonitorOnlyWhenTheUserOptedIn()
        {
            int savedIds = 0;
            // Opted out with a code, then opted in with an empty code: nothing is queued either
            // time.
            Assert.Empty(await TrackAsync(false, "code", setting => savedIds++));
            Assert.Empty(await TrackAsync(true, string.Empty, setting => savedIds++));
            // The counter spans both calls, so neither saved a setting.
            Assert.Equal(0, savedIds);

            // With both conditions met, the feature is queued as feature:Build.Cloud and exactly
            // one setting is saved.
            Assert.Equal(new[] { "feature:Build.Cloud" }, await TrackAsync(true, "code", setting => savedIds++));
            Assert.Equal(1, savedIds);
        }
    }
}
