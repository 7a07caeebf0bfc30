/*
 * Wraps the user-scoped settings store in typed properties. Each property reads and writes the
 * base indexer under its own name and casts to its declared type. One synchronized instance is
 * shared through Default. Only the CurrentOrientation setter notifies listeners, through
 * SimulatorDataChanged, and SimulatorData packs that orientation into a new OrientationData on
 * each read. Zoom values can also be reached by setting name through SetValue and GetDoubleValue.
 */
using System;
using System.Configuration;
using Telerik.BlackDragon.Client.Simulator.Data;
using Telerik.BlackDragon.Client.Simulator.Services;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Simulator.Properties
{
    /// <summary>
    /// The simulator's user settings (window placement, chosen device, sensor values, zoom per device,
    /// storage folders), kept per user between runs. The device orientation is also the simulator data
    /// the page starts with.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase, ISimulatorSettings, ISimulatorDataProvider
    {
        /// <summary>
        /// ApplicationSettingsBase.Synchronized returns a wrapper that serializes access to the
        /// values. The static initializer creates it once per application domain, before Default is
        /// first read.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Every caller of Default shares this one instance, so a value set by one caller is the
        /// value the next caller reads.
        /// </summary>
        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Only the CurrentOrientation setter raises this event. Changes to any other setting,
        /// including writes through SetValue, raise nothing here.
        /// </summary>
        public event EventHandler SimulatorDataChanged;

        public ISimulatorData SimulatorData
        {
            // Each read builds a new object, so callers get a snapshot: a later orientation change
            // does not alter data that was already returned.
            get { return new OrientationData { Orientation = this.CurrentOrientation }; }
        }

        /// <summary>
        /// The default is stored as text, and the settings system converts "Portrait" to an
        /// Orientation value when the user has no saved value.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("Portrait")]
        public Orientation CurrentOrientation
        {
            // The cast unboxes the stored value, which the settings system has already converted
            // from saved or default text into an Orientation.
            get { return (Orientation)this["CurrentOrientation"]; }
            set
            {
                // The value is stored before the event fires, so handlers that read SimulatorData
                // already see the new orientation. The event fires on every assignment, even when
                // the orientation is unchanged. The handler is copied to a local first, so an
                // unsubscribe between the null check and the call cannot leave a null delegate.
                this["CurrentOrientation"] = value;
                var handler = this.SimulatorDataChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Window position and size. With no saved values the window opens 100 from the top and
        /// left, 700 wide and 900 high.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("100")]
        public double WindowTop
        {
            // Every typed getter follows this pattern: the indexer returns object, and the cast
            // restores the declared type.
            get { return (double)this["WindowTop"]; }
            set { this["WindowTop"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("100")]
        public double WindowLeft
        {
            get { return (double)this["WindowLeft"]; }
            set { this["WindowLeft"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("900")]
        public double WindowHeight
        {
            get { return (double)this["WindowHeight"]; }
            set { this["WindowHeight"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("700")]
        public double WindowWidth
        {
            get { return (double)this["WindowWidth"]; }
            set { this["WindowWidth"] = value; }
        }

        /// <summary>
        /// The simulated location values all default to 0, so a first run starts at latitude 0,
        /// longitude 0, with zero heading, speed, altitude and accuracies until the user changes
        /// them.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("0")]
        public double Latitude
        {
            get { return (double)this["Latitude"]; }
            set { this["Latitude"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double Longitude
        {
            get { return (double)this["Longitude"]; }
            set { this["Longitude"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double Heading
        {
            get { return (double)this["Heading"]; }
            set { this["Heading"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double Speed
        {
            get { return (double)this["Speed"]; }
            set { this["Speed"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double Altitude
        {
            get { return (double)this["Altitude"]; }
            set { this["Altitude"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double AltitudeAccuracy
        {
            get { return (double)this["AltitudeAccuracy"]; }
            set { this["AltitudeAccuracy"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("0")]
        public double Accuracy
        {
            get { return (double)this["Accuracy"]; }
            set { this["Accuracy"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("False")]
        public bool WindowMaximized
        {
            get { return (bool)this["WindowMaximized"]; }
            set { this["WindowMaximized"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("True")]
        public bool ShouldUpdate
        {
            get { return (bool)this["ShouldUpdate"]; }
            set { this["ShouldUpdate"] = value; }
        }

        /// <summary>
        /// The platform, device identifier, OS version and network type are converted from their
        /// default text on first read. For the OS version, empty text is the stored default.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("iOS")]
        public DevicePlatform DevicePlatform
        {
            get { return (DevicePlatform)this["DevicePlatform"]; }
            set { this["DevicePlatform"] = value; }
        }

        /// <summary>
        /// The default identifier has the same text as the start of the IPhone6SimulatorZoom
        /// setting name below.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("IPhone6Simulator")]
        public string SelectedDeviceIdentifier
        {
            get { return (string)this["SelectedDeviceIdentifier"]; }
            set { this["SelectedDeviceIdentifier"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string SelectedOsVersion
        {
            get { return (string)this["SelectedOsVersion"]; }
            set { this["SelectedOsVersion"] = value; }
        }

        /// <summary>
        /// WiFi is the connection type stored for a user with no saved value.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("WiFi")]
        public NetworkConnectionType SelectedNetworkConnection
        {
            get { return (NetworkConnectionType)this["SelectedNetworkConnection"]; }
            set { this["SelectedNetworkConnection"] = value; }
        }

        /// <summary>
        /// There is one zoom factor per device kind, each defaulting to 1. Each property name is
        /// the string that SetValue and GetDoubleValue accept, so renaming a property here changes
        /// the key those callers must pass.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("1")]
        public double AndroidSimulatorZoom
        {
            // The literal in the getter must equal the property name, because the settings system
            // registers each setting under its property name and a mismatched literal would not
            // find it.
            get { return (double)this["AndroidSimulatorZoom"]; }
            set { this["AndroidSimulatorZoom"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("1")]
        public double AndroidTabletSimulatorZoom
        {
            get { return (double)this["AndroidTabletSimulatorZoom"]; }
            set { this["AndroidTabletSimulatorZoom"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("1")]
        public double IPadSimulatorZoom
        {
            get { return (double)this["IPadSimulatorZoom"]; }
            set { this["IPadSimulatorZoom"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("1")]
        public double IPadProSimulatorZoom
        {
            get { return (double)this["IPadProSimulatorZoom"]; }
            set { this["IPadProSimulatorZoom"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("1")]
        public double IPhone5SimulatorZoom
        {
            get { return (double)this["IPhone5SimulatorZoom"]; }
            set { this["IPhone5SimulatorZoom"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("1")]
        public double IPhone6SimulatorZoom
        {
            get { return (double)this["IPhone6SimulatorZoom"]; }
            set { this["IPhone6SimulatorZoom"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("1")]
        public double IPhone6PlusSimulatorZoom
        {
            get { return (double)this["IPhone6PlusSimulatorZoom"]; }
            set { this["IPhone6PlusSimulatorZoom"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("1")]
        public double IPhoneSimulatorZoom
        {
            get { return (double)this["IPhoneSimulatorZoom"]; }
            set { this["IPhoneSimulatorZoom"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("1")]
        public double WindowsPhoneSimulatorZoom
        {
            get { return (double)this["WindowsPhoneSimulatorZoom"]; }
            set { this["WindowsPhoneSimulatorZoom"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("1")]
        public double CustomDeviceSimulatorZoom
        {
            get { return (double)this["CustomDeviceSimulatorZoom"]; }
            set { this["CustomDeviceSimulatorZoom"] = value; }
        }

        /// <summary>
        /// Folder paths for the simulated file storage. Each one is empty text when the user has
        /// saved none.
        /// </summary>
        [UserScopedSetting, DefaultSettingValue("")]
        public string FileStoragePersistentRootFolder
        {
            get { return (string)this["FileStoragePersistentRootFolder"]; }
            set { this["FileStoragePersistentRootFolder"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FileStorageTemporaryRootFolder
        {
            get { return (string)this["FileStorageTemporaryRootFolder"]; }
            set { this["FileStorageTemporaryRootFolder"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FileStorageApplicationDirectory
        {
            get { return (string)this["FileStorageApplicationDirectory"]; }
            set { this["FileStorageApplicationDirectory"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FileStorageApplicationStorageDirectory
        {
            get { return (string)this["FileStorageApplicationStorageDirectory"]; }
            set { this["FileStorageApplicationStorageDirectory"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FileStorageDataDirectory
        {
            get { return (string)this["FileStorageDataDirectory"]; }
            set { this["FileStorageDataDirectory"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FileStorageCacheDirectory
        {
            get { return (string)this["FileStorageCacheDirectory"]; }
            set { this["FileStorageCacheDirectory"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FileStorageExternalApplicationStorageDirectory
        {
            get { return (string)this["FileStorageExternalApplicationStorageDirectory"]; }
            set { this["FileStorageExternalApplicationStorageDirectory"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FileStorageExternalDataDirectory
        {
            get { return (string)this["FileStorageExternalDataDirectory"]; }
            set { this["FileStorageExternalDataDirectory"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FileStorageExternalCacheDirectory
        {
            get { return (string)this["FileStorageExternalCacheDirectory"]; }
            set { this["FileStorageExternalCacheDirectory"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FileStorageExternalRootDirectory
        {
            get { return (string)this["FileStorageExternalRootDirectory"]; }
            set { this["FileStorageExternalRootDirectory"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FileStorageTempDirectory
        {
            get { return (string)this["FileStorageTempDirectory"]; }
            set { this["FileStorageTempDirectory"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FileStorageSyncedDataDirectory
        {
            get { return (string)this["FileStorageSyncedDataDirectory"]; }
            set { this["FileStorageSyncedDataDirectory"] = value; }
        }

        [UserScopedSetting, DefaultSettingValue("")]
        public string FileStorageDocumentsDirectory
        {
            get { return (string)this["FileStorageDocumentsDirectory"]; }
            set { this["FileStorageDocumentsDirectory"] = value; }
        }

        /// <summary>
        /// Zoom settings are read and written by name, such as "IPhone6SimulatorZoom".
        /// </summary>
        public void SetValue(string propertyName, double value)
        {
            // This write goes through the same indexer the typed setters use, so a value written
            // by name is read back by the matching property. An unknown name throws
            // SettingsPropertyNotFoundException.
            this[propertyName] = value;
        }

        public double GetDoubleValue(string propertyName)
        {
            // The cast unboxes the stored object, so it works only for settings held as double.
            // Reading "WindowMaximized" or "SelectedDeviceIdentifier" this way throws
            // InvalidCastException.
            return (double)this[propertyName];
        }
    }
}
