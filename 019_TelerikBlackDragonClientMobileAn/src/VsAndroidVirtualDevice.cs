namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator {
    public sealed class VsAndroidVirtualDevice : IVsAndroidVirtualDevice {
        /// <summary>
        /// Values are set once here and are read-only afterwards.
        /// </summary>
        public VsAndroidVirtualDevice(string id, string name, string version)
        {
            this.Id = id;
            this.Name = name;
            this.Version = version;
        }

        /// <summary>
        /// Gets the identifier of the virtual device.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// Gets the name of the virtual device.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the Android platform version of the virtual device.
        /// </summary>
        public string Version { get; private set; }
    }
}
