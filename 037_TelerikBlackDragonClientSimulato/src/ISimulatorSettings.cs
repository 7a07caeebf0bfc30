/*
 * Declares the simulator's user settings as read-write properties. They cover window placement,
 * the selected device platform, device and OS version, one simulated geolocation reading,
 * orientation and network connection type. They also hold a zoom factor per device model and a set
 * of simulated file storage folder paths. Besides typed access, double-valued settings can be
 * written and read by property name through a paired setter and getter. The Orientation enum used
 * by CurrentOrientation is declared alongside the interface.
 */
namespace Telerik.BlackDragon.Client.Simulator
{
    public interface ISimulatorSettings
    {
        /// <summary>
        /// Top, left, height and width hold the window bounds as doubles, while WindowMaximized
        /// records the maximized state separately from them.
        /// </summary>
        double WindowTop
        {
            get;
            set;
        }

        double WindowLeft
        {
            get;
            set;
        }

        double WindowHeight
        {
            get;
            set;
        }

        double WindowWidth
        {
            get;
            set;
        }

        bool WindowMaximized
        {
            get;
            set;
        }

        bool ShouldUpdate
        {
            get;
            set;
        }

        /// <summary>
        /// The type is the platform enum from the shared Common data namespace, not one declared
        /// here, and it pairs with SelectedDeviceIdentifier below.
        /// </summary>
        Common.Data.MobileService.DevicePlatform DevicePlatform
        {
            get;
            set;
        }

        string SelectedDeviceIdentifier
        {
            get;
            set;
        }

        /// <summary>
        /// Latitude, Longitude, Heading, Speed, Altitude, AltitudeAccuracy and Accuracy together
        /// form one simulated geolocation reading, each held as a double.
        /// </summary>
        double Latitude
        {
            get;
            set;
        }

        double Longitude
        {
            get;
            set;
        }

        double Heading
        {
            get;
            set;
        }

        double Speed
        {
            get;
            set;
        }

        double Altitude
        {
            get;
            set;
        }

        double AltitudeAccuracy
        {
            get;
            set;
        }

        double Accuracy
        {
            get;
            set;
        }

        string SelectedOsVersion
        {
            get;
            set;
        }

        Orientation CurrentOrientation
        {
            get;
            set;
        }
        
        /// <summary>
        /// Holds a value of the Services NetworkConnectionType enum, whose members run from Unknown
        /// to None.
        /// </summary>
        Services.NetworkConnectionType SelectedNetworkConnection
        {
            get;
            set;
        }

        /// <summary>
        /// There is one zoom factor per device model, plus CustomDeviceSimulatorZoom for a custom
        /// device, so changing one model's zoom leaves the others untouched.
        /// </summary>
        double AndroidSimulatorZoom
        {
            get;
            set;
        }

        double AndroidTabletSimulatorZoom
        {
            get;
            set;
        }

        double IPadSimulatorZoom
        {
            get;
            set;
        }

        double IPadProSimulatorZoom
        {
            get;
            set;
        }

        double IPhone5SimulatorZoom
        {
            get;
            set;
        }

        double IPhone6SimulatorZoom
        {
            get;
            set;
        }

        double IPhone6PlusSimulatorZoom
        {
            get;
            set;
        }

        double IPhoneSimulatorZoom
        {
            get;
            set;
        }

        double WindowsPhoneSimulatorZoom
        {
            get;
            set;
        }

        double CustomDeviceSimulatorZoom
        {
            get;
            set;
        }

        /// <summary>
        /// There are thirteen simulated file storage paths, from the persistent and temporary roots
        /// down to the documents directory, and all are plain strings.
        /// </summary>
        string FileStoragePersistentRootFolder
        {
            get;
            set;
        }
        string FileStorageTemporaryRootFolder
        {
            get;
            set;
        }

        string FileStorageApplicationDirectory
        {
            get;
            set;
        }

        string FileStorageApplicationStorageDirectory
        {
            get;
            set;
        }

        string FileStorageDataDirectory
        {
            get;
            set;
        }

        string FileStorageCacheDirectory
        {
            get;
            set;
        }

        string FileStorageExternalApplicationStorageDirectory
        {
            get;
            set;
        }

        string FileStorageExternalDataDirectory
        {
            get;
            set;
        }

        string FileStorageExternalCacheDirectory
        {
            get;
            set;
        }

        string FileStorageExternalRootDirectory
        {
            get;
            set;
        }

        string FileStorageTempDirectory
        {
            get;
            set;
        }

        string FileStorageSyncedDataDirectory
        {
            get;
            set;
        }

        string FileStorageDocumentsDirectory
        {
            get;
            set;
        }

        void Upgrade();
        /// <summary>
        /// Writes a double setting picked by its name, and GetDoubleValue reads one back. The name
        /// is a string, so it is checked only at run time, never by the compiler.
        /// </summary>
        void SetValue(string propertyName, double value);

        double GetDoubleValue(string propertyName);
    }

    /// <summary>
    /// Declaration order fixes the underlying values as Portrait 0, LandscapeLeft 1,
    /// PortraitUpsideDown 2 and LandscapeRight 3, so an unset Orientation reads as Portrait.
    /// </summary>
    public enum Orientation
    {
        Portrait,
        LandscapeLeft,
        PortraitUpsideDown,
        LandscapeRight
    }
}
