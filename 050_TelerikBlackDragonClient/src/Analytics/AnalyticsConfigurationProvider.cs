/*
 * Supplies the analytics account code and decides whether feature and exception tracking are on.
 * The account code comes from the remote general section of the optional configuration service.
 * The two switches come from the latest user settings pushed by the optional settings service.
 * Tracking is on only when an account code exists and, once settings have arrived, the matching
 * switch is true.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Services;
using Telerik.Ice.Client.Configuration;

namespace Telerik.BlackDragon.Client.Analytics
{
	[Export(typeof(IAnalyticsConfigurationProvider))]
	internal class AnalyticsConfigurationProvider : IAnalyticsConfigurationProvider, IPartImportsSatisfiedNotification
	{
		[Import(AllowDefault = true, AllowRecomposition = true)]
		public IUserSettingsService UserSettingsService { get; set; }

		[Import(AllowDefault = true, AllowRecomposition = true)]
		public IConfigurationService ConfigurationService { get; set; }

		public async Task<string> GetAnalyticsProjectAccountCodeAsync()
		{
			// ConfigurationService may be null because its import allows a default; an empty code
			// then turns all tracking off.
			if (this.ConfigurationService != null)
			{
				IRemoteGeneralSection remoteGeneralSettings = await this.ConfigurationService.GetRemoteSectionAsync<IRemoteGeneralSection>();
				return remoteGeneralSettings.AnalyticsAccountCode;
			}

			return string.Empty;
		}

		public Task<bool> GetIsFeatureTrackingEnabledAsync()
		{
			return this.IsTrackingEnabledAsync(analyticsSettings => analyticsSettings.TrackFeatureUsage.GetValueOrDefault());
		}

		public Task<bool> GetIsExceptionTrackingEnabledAsync()
		{
			return this.IsTrackingEnabledAsync(analyticsSettings => analyticsSettings.TrackExceptions.GetValueOrDefault());
		}

		/// <summary>
		/// MEF calls this after composition and after each recomposition, so the previous settings
		/// subscription is disposed before a new one is attached.
		/// </summary>
		public void OnImportsSatisfied()
		{
			if (this.settingsUpdatesToken != null)
			{
				this.settingsUpdatesToken.Dispose();
			}

			if (this.UserSettingsService != null)
			{
				this.settingsUpdatesToken = this.UserSettingsService.AttachToSettingsUpdates(settings =>
				{
					this.userSettings = settings;
				});
			}
		}

		/// <summary>
		/// Example: with code "A1" and TrackExceptions unset, GetValueOrDefault gives false, so
		/// exception tracking is off. Before any settings arrive, a non-empty code alone enables
		/// it.
		/// </summary>
		private async Task<bool> IsTrackingEnabledAsync(Predicate<AnalyticsSettings> trackingPredicate)
		{
			var accountCode = await this.GetAnalyticsProjectAccountCodeAsync();
			var isProjectConfigured = !string.IsNullOrEmpty(accountCode);
			if (this.userSettings != null)
			{
				var analyticsSettings = this.userSettings.Get<AnalyticsSettings>();
				return isProjectConfigured && trackingPredicate(analyticsSettings);
			}

			return isProjectConfigured;
		}

		private Common.Settings.ISettings userSettings;
		private IDisposable settingsUpdatesToken;
	}
}
