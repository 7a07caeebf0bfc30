using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Analytics;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Services;
using Xunit;

namespace Telerik.BlackDragon.Tests.Analytics
{
    /// <summary>
    /// Usage tracking starts a monitor only when the user allows it and an account code is configured; the
    /// installation keeps one id across sessions.
    /// </summary>
    public class AnalyticsServiceTests
    {
        private class Settings : ILocalSettingsService, IAnalyticsConfigurationProvider
        {
            public readonly List<object> Saved = new List<object>();

            public event EventHandler SettingsChanged
            {
                add { }
                remove { }
            }

            public bool Enabled { get; set; }

            public string AccountCode { get; set; }

            public T GetSetting<T>()
            {
                return this.Saved.Count == 0 ? default(T) : (T)this.Saved[this.Saved.Count - 1];
            }

            public void SaveSetting(object setting)
            {
                this.Saved.Add(setting);
            }

            public Task<string> GetAnalyticsProjectAccountCodeAsync() => Task.FromResult(this.AccountCode);

            public Task<bool> GetIsFeatureTrackingEnabledAsync() => Task.FromResult(this.Enabled);

            public Task<bool> GetIsExceptionTrackingEnabledAsync() => Task.FromResult(this.Enabled);
        }

        private static AnalyticsService Create(Settings settings)
        {
            return new AnalyticsService { LocalSettingsService = settings, AnalyticsPropertiesProvider = settings, Logger = new EmptyLogger() };
        }

        [Fact]
        public async Task AnInstallationGetsOneIdOnceTrackingIsAllowed()
        {
            var settings = new Settings { AccountCode = "code" };
            var service = Create(settings);

            await service.TrackFeatureUsageAsync("Build");
            Assert.Empty(settings.Saved);

            settings.Enabled = true;
            await service.TrackFeatureUsageAsync("Build");
            await service.TrackExceptionAsync(new InvalidOperationException(), "context");
            service.CloseSession();
            await Create(settings).TrackFeatureUsageAsync("Deploy");

            Assert.Single(settings.Saved);
        }

        [Fact]
        public async Task WithoutAnAccountCodeNothingIsTracked()
        {
            var settings = new Settings { Enabled = true };

            await Create(settings).TrackFeatureUsageAsync("Build");

            Assert.Empty(settings.Saved);
        }
    }
}
