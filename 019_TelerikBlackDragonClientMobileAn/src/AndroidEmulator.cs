/*
 * Starts the Android emulator for a virtual device and exposes the result as an observable of
 * strings. If a process is already running under the device's name, its identifier is emitted once
 * and nothing new starts. Otherwise the device is turned into command-line arguments using a
 * pattern built from AndroidEmulatorSettings. That pattern is kept up to date by a settings-update
 * subscription.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    using System;
    using System.ComponentModel.Composition;
    using System.Reactive.Linq;
    using Telerik.BlackDragon.Client.Logging;
    using Telerik.BlackDragon.Client.Services;

    [Export(typeof(IAndroidEmulator))]
    class AndroidEmulator : IAndroidEmulator
    {
        readonly IAndroidSdkToolsLocationService androidSdkToolsLocationService;
        readonly IUserSettingsService userSettingsService;
        readonly ILogger logger;
        /// <summary>
        /// Assigned only in OnSettingsChanged, so it stays null until a settings update arrives.
        /// </summary>
        string argumentsPattern;

        [ImportingConstructor]
        public AndroidEmulator(
            IUserSettingsService userSettingsService,
            IAndroidSdkToolsLocationService androidSdkToolsLocationService,
            ILogger logger)
        {
            this.userSettingsService = userSettingsService;
            this.androidSdkToolsLocationService = androidSdkToolsLocationService;
            this.logger = logger;

            // Updates are attached only after AndroidEmulatorSettings is registered as a settings
            // type.
            this.userSettingsService.SubscribeForSettingsTypeRegistered<AndroidEmulatorSettings>(() =>
                {
                    this.userSettingsService.AttachToSettingsUpdates(this.OnSettingsChanged);
                });
        }

        public IObservable<string> Run(IAndroidVirtualDevice avd)
        {
            string processIdentifier = null;

            if (AndroidProcessHelper.TryGetRunningProcessIdentifier(avd.Name, out processIdentifier))
            {
                return Observable.Return(processIdentifier);
            }

            // Run throws while no pattern has been set, unless a running process was found first.
            if (string.IsNullOrEmpty(this.argumentsPattern))
            {
                throw new InvalidOperationException("Can not launch the Android Emulator because of no arguments are provided!");
            }

            var arguments = AndroidEmulatorArgsHelper.GetArguments(avd, this.argumentsPattern);
            return AndroidProcessHelper.StartAndroidEmulator(this.androidSdkToolsLocationService.GetSdkToolsHomeDirectory(), arguments, this.logger);
        }

        void OnSettingsChanged(Common.Settings.ISettings settings)
        {
            this.argumentsPattern = AndroidEmulatorArgsHelper.GetArgumentsPattern(settings.Get<AndroidEmulatorSettings>());
        }
    }
}
