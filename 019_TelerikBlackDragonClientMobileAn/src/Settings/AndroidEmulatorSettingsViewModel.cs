/*
 * Backs the Android emulator settings page, forwarding every edit to the AndroidEmulatorSettings
 * object supplied by ConfigurationPageViewModelBase. The two network options are shown as lists of
 * EnumValueViewModel wrappers built once in the constructor. The selected wrapper is found lazily
 * on first read by matching the stored enum value, then cached. Boolean and text options pass
 * straight through to the settings object, and only the two selection setters and
 * PassAdditionalArguments raise change notifications.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator.Settings
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;

    using Telerik.BlackDragon.Client.UI.Settings;
    using Telerik.BlackDragon.Client.UI.ViewModels;

    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class AndroidEmulatorSettingsViewModel : ConfigurationPageViewModelBase<AndroidEmulatorSettings>
    {
        private readonly IEnumerable<EnumValueViewModel<AndroidEmulatorNetworkSpeed>> networkSpeedValues;
        private readonly IEnumerable<EnumValueViewModel<AndroidEmulatorNetworkLatency>> networkLatencyValues;
        private EnumValueViewModel<AndroidEmulatorNetworkSpeed> selectedNetworkSpeed;
        private EnumValueViewModel<AndroidEmulatorNetworkLatency> selectedNetworkLatency;

        public EnumValueViewModel<AndroidEmulatorNetworkSpeed> SelectedNetworkSpeed
        {
            get
            {
                if (object.ReferenceEquals(this.selectedNetworkSpeed, null))
                {
                    // First throws if the settings hold a value that has no wrapper in the list.
                    // Once cached, later changes made directly to SettingsObject.NetworkSpeed are
                    // not reflected here.
                    this.selectedNetworkSpeed = this.networkSpeedValues.First(vm => vm.Value == this.SettingsObject.NetworkSpeed);
                }

                return this.selectedNetworkSpeed;
            }

            set
            {
                // The comparison is by reference, so picking another wrapper instance for the same
                // value still writes it back and notifies.
                if (!object.ReferenceEquals(this.selectedNetworkSpeed, value))
                {
                    this.selectedNetworkSpeed = value;
                    this.SettingsObject.NetworkSpeed = this.selectedNetworkSpeed.Value;
                    this.RaisePropertyChanged(nameof(this.SelectedNetworkSpeed));
                }
            }
        }

        public EnumValueViewModel<AndroidEmulatorNetworkLatency> SelectedNetworkLatency
        {
            get
            {
                if (object.ReferenceEquals(this.selectedNetworkLatency, null))
                {
                    // Applies the same lookup and caching rule as SelectedNetworkSpeed, using the
                    // latency list.
                    this.selectedNetworkLatency = this.networkLatencyValues.First(vm => vm.Value == this.SettingsObject.NetworkLatency);
                }

                return this.selectedNetworkLatency;
            }

            set
            {
                if (!object.ReferenceEquals(this.selectedNetworkLatency, value))
                {
                    this.selectedNetworkLatency = value;
                    this.SettingsObject.NetworkLatency = this.selectedNetworkLatency.Value;
                    this.RaisePropertyChanged(nameof(this.SelectedNetworkLatency));
                }
            }
        }

        public IEnumerable<EnumValueViewModel<AndroidEmulatorNetworkLatency>> NetworkLatencyValues
        {
            get
            {
                return this.networkLatencyValues;
            }
        }

        public IEnumerable<EnumValueViewModel<AndroidEmulatorNetworkSpeed>> NetworkSpeedValues
        {
            get
            {
                return this.networkSpeedValues;
            }
        }

        public bool DisableBootAnimation
        {
            get
            {
                return this.SettingsObject.DisableBootAnimation;
            }

            set
            {
                // Writes without raising PropertyChanged, as do WipeUserData and
                // AdditionalArguments.
                this.SettingsObject.DisableBootAnimation = value;
            }
        }

        public bool WipeUserData
        {
            get
            {
                return this.SettingsObject.WipeUserData;
            }

            set
            {
                this.SettingsObject.WipeUserData = value;
            }
        }

        public bool PassAdditionalArguments
        {
            get
            {
                return this.SettingsObject.PassAdditionalArguments;
            }

            set
            {
                // Notifies only on an actual change, so assigning the same value again raises no
                // event.
                if (this.SettingsObject.PassAdditionalArguments != value)
                {
                    this.SettingsObject.PassAdditionalArguments = value;
                    this.RaisePropertyChanged(nameof(this.PassAdditionalArguments));
                }
            }
        }

        public string AdditionalArguments
        {
            get
            {
                return this.SettingsObject.AdditionalArguments;
            }

            set
            {
                // Stored even when PassAdditionalArguments is false; GetArgumentsPattern leaves it
                // out in that case.
                this.SettingsObject.AdditionalArguments = value;
            }
        }

        public AndroidEmulatorSettingsViewModel()
        {
            // Built here so both lists exist before the lazy selection getters search them.
            this.networkSpeedValues = EnumValueViewModel.FromType<AndroidEmulatorNetworkSpeed>();
            this.networkLatencyValues = EnumValueViewModel.FromType<AndroidEmulatorNetworkLatency>();
        }
    }
}
