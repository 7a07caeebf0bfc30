/*
 * Holds the user's analytics consent choice as a nullable flag and saves it through the user
 * settings service. After MEF sets the imports, the stored analytics settings are loaded into the
 * flag. The OK command writes the flag back into those settings and saves them all. While the flag
 * is null the command stays disabled, and every change to the flag re-evaluates it. Loading and
 * saving both keep IsBusy true while they run.
 */
namespace Telerik.BlackDragon.Client.Analytics.ViewModels
{
    using System;
    using System.ComponentModel.Composition;
    using System.Windows.Input;

    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.UI.Commands;
    using Telerik.BlackDragon.Client.UI.ViewModels;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class AnalyticsConsentViewModel : BusyViewModel, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Null means no choice has been made yet, and it keeps CanSaveUserChoice false.
        /// </summary>
        private bool? trackFeatureUsage;
        private readonly DelegateCommand okCommand;

        public AnalyticsConsentViewModel()
        {
            this.okCommand = new DelegateCommand(this.SaveUserChoice, this.CanSaveUserChoice);
        }

        [Import]
        public IUserSettingsService UserSettingsService { get; set; }

        public ICommand OkCommand
        {
            get { return this.okCommand; }
        }

        public bool? TrackFeatureUsage
        {
            get
            {
                return this.trackFeatureUsage;
            }

            set
            {
                if (this.trackFeatureUsage != value)
                {
                    this.trackFeatureUsage = value;
                    this.RaisePropertyChanged("TrackFeatureUsage");
                    // Without this the OK button would not enable when the flag first moves away
                    // from null.
                    this.okCommand.RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// MEF calls this after UserSettingsService is set, so the service can be used here. Being
        /// async void, it returns no task the caller could await.
        /// </summary>
        public async void OnImportsSatisfied()
        {
            this.IsBusy = true;
            try
            {
                var analyticsSettings = await this.UserSettingsService.GetSetting<AnalyticsSettings>();
                // A stored null leaves the flag null, so OK stays disabled until the user chooses.
                if (analyticsSettings.TrackFeatureUsage.HasValue)
                {
                    this.TrackFeatureUsage = analyticsSettings.TrackFeatureUsage.Value;
                }
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        private async void SaveUserChoice()
        {
            this.IsBusy = true;
            try
            {
                var analyticsSettings = await this.UserSettingsService.GetSetting<AnalyticsSettings>();
                // Reading .Value is safe on the command path, because CanSaveUserChoice requires
                // HasValue.
                analyticsSettings.TrackFeatureUsage = this.TrackFeatureUsage.Value;

                await this.UserSettingsService.SaveSettings();
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        private bool CanSaveUserChoice()
        {
            return this.TrackFeatureUsage.HasValue;
        }
    }
}
