namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Connectivity
{
    using System;
    using System.Runtime.InteropServices;


    using Microsoft.VisualStudio.DeviceConnectivity.Interop;

    /// <summary>
    /// Represents an application on smart device.
    /// </summary>
    internal class WP8RemoteApplication
    {
        /// <summary>
        /// The isolated storage wrapper is created only on first use and then reused.
        /// </summary>
        private readonly Lazy<RemoteIsolatedStorage> remoteIsolatedStorageLazy;

        private readonly ConManServer deviceConnection;

        private readonly Guid productId;

        private readonly Guid instanceId;

        /// <summary>
        /// Set false by Uninstall; Launch refuses to run afterwards, while the other operations do
        /// not check it.
        /// </summary>
        private bool isActive;

        /// <summary>
        /// GetApplicationType reports this value for applications in debug configuration.
        /// </summary>
        private const uint DebugConfigurationType = 3;

        public Guid InstanceId
        {
            get
            {
                return this.instanceId;
            }
        }

        /// <summary>
        ///     Gets the id of the product.
        /// </summary>
        public Guid ProductId
        {
            get
            {
                return this.productId;
            }
        }

        /// <summary>
        ///     Gets the id of the product as a string.
        /// </summary>
        public string ProductIdString
        {
            get
            {
                // Braced form, as the device calls below expect.
                return this.ProductId.ToString("B");
            }
        }

        /// <summary>
        ///     Gets the remote isolated storage.
        /// </summary>
        public RemoteIsolatedStorage IsolatedStorage
        {
            get
            {
                return this.remoteIsolatedStorageLazy.Value;
            }
        }

        /// <summary>
        ///     Gets the device connection interface.
        /// </summary>
        private ICcConnection3 Connection
        {
            get
            {
                return (ICcConnection3)this.deviceConnection;
            }
        }

        /// <summary>
        /// Gets the version of the OS running on the device
        /// </summary>
        public Version OSVersion { get; private set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="WP8RemoteApplication" /> class. 
        ///     Initializes a new instance of the RemoteApplication class.
        /// </summary>
        /// <param name="deviceConnection">
        ///     The device connection interface.
        /// </param>
        /// <param name="productId">
        ///     The product id.
        /// </param>
        /// <param name="instanceId">
        ///     The instance id.
        /// </param>
        /// <param name="osVersion">The OS version of the application.</param>
        internal WP8RemoteApplication(ConManServer deviceConnection, Guid productId, Guid instanceId, Version osVersion)
        {
            this.deviceConnection = deviceConnection;
            this.productId = productId;
            this.instanceId = instanceId;
            this.isActive = true;
            OSVersion = osVersion;
            // The lambda captures this instance, so the storage always uses the same product id
            // and connection as the application.
            this.remoteIsolatedStorageLazy = new Lazy<RemoteIsolatedStorage>(() => new RemoteIsolatedStorage(this.productId, this.deviceConnection));
        }

        /// <summary>
        ///     Checks if two remote application identifiers are the same.
        /// </summary>
        /// <param name="obj">
        ///         The <see cref="WP8RemoteApplication" /> to compare with.
        /// </param>
        /// <returns>
        ///     True if the applications have the same ids.
        /// </returns>
        public override bool Equals(object obj)
        {
            var other = obj as WP8RemoteApplication;
            // Only the product id is compared, so two instances of the same product are equal.
            return other != null && this.productId == other.productId;
        }

        /// <summary>
        ///     Gets the hash code of the product id.
        /// </summary>
        public override int GetHashCode()
        {
            return this.productId.GetHashCode();
        }

        /// <summary>
        /// Launches an Windows Phone application in the emulator.
        /// </summary>
        public void Launch()
        {
            if (!this.isActive)
            {
                // An uninstalled application cannot be launched through this object.
                throw new InvalidOperationException();
            }

            try
            {
                this.Connection.LaunchApplication(this.ProductIdString);
            }
            catch (COMException comException)
            {
                throw new SmartDeviceException(comException);
            }
        }

        /// <summary>
        /// Launches Windows Phone application in the emulator.
        /// </summary>
        /// <param name="serviceInfo">The service info.</param>
        public void Launch(string serviceInfo)
        {
            if (!this.isActive)
            {
                throw new InvalidOperationException();
            }

            try
            {
                this.Connection.LaunchApplicationWithService(this.ProductIdString, serviceInfo);
            }
            catch (COMException comException)
            {
                throw new SmartDeviceException(comException);
            }
        }

        public void TerminateRunningInstances()
        {
            try
            {
                this.Connection.TerminateRunningApplicationInstances(this.ProductIdString);
            }
            catch (COMException comException)
            {
                throw new SmartDeviceException(comException);
            }
        }

        public override string ToString()
        {
            return this.productId.ToString();
        }

        /// <summary>
        ///     Uninstalls the applications with current product id.
        /// </summary>
        public void Uninstall()
        {
            try
            {
                // Running instances are stopped first so the uninstall is not blocked by a live
                // process.
                this.TerminateRunningInstances();
                this.Connection.UninstallApplication(this.ProductIdString);
            }
            catch (COMException comException)
            {
                throw new SmartDeviceException(comException);
            }
            finally
            {
                // Marked inactive even when the uninstall fails, so this object cannot launch
                // again either way.
                this.isActive = false;
            }
        }

        public void UpdateApplication(string applicationGenre, string iconPath, string xapPackage)
        {
            try
            {
                // Running instances are stopped before the package is replaced.
                this.TerminateRunningInstances();

                // UpdateApplication expects a LOCAL temporary/cache file...
                this.Connection.UpdateApplication(
                    this.ProductIdString,
                    this.InstanceId.ToString("B"),
                    applicationGenre,
                    iconPath,
                    xapPackage);
            }
            catch (COMException comException)
            {
                throw new SmartDeviceException(comException);
            }
        }

        /// <summary>
        ///     Updates the files in the application's installation directory.
        /// </summary>
        /// <param name="fileList">
        ///     A list of full local paths of the files to be installed.
        /// </param>
        /// <param name="xapDeviceRelativePaths">
        ///     By default, all files are installed at the application installation directory, relative to 
        ///     the project directory. Use this parameter to place the files in a different location or 
        ///     to overwrite .xap files that will be installed for secondary tiles. If the element(s) in 
        ///     this parameter are null or empty, or «Shell» for top-level .xap files that will be installed 
        ///     for secondary tiles, the files will be placed in the default location.
        /// </param>
        /// <returns>
        ///     File Information Status:
        ///     0 = All files installed and up to date
        ///     1 = One or more files installed, files not removed
        ///     2 = No files installed, files removed
        ///     3 = One or more files installed, files removed
        /// </returns>
        public int UpdateInstalledFiles(string[] fileList, string[] xapDeviceRelativePaths)
        {
            try
            {
                // Assigned to Array locals because the COM method takes the arrays by ref.
                Array files = fileList;
                Array paths = xapDeviceRelativePaths;
                // The status code is returned unchanged, for example 3 means some files installed
                // and some removed.
                var errorValue = (int)this.Connection.UpdateInstalledFiles(this.ProductIdString, ref files, ref paths);

                return errorValue;
            }
            catch (COMException comException)
            {
                throw new SmartDeviceException(comException);
            }
        }

        /// <summary>
        ///     Updates the installed files information for further optimized deployment.
        /// </summary>
        /// <param name="fileList">
        ///     A list of full local paths of the files to be installed.
        /// </param>
        /// <param name="xapDeviceRelativePaths">
        ///     By default, all files are installed at the application installation directory, relative to 
        ///     the project directory. Use this parameter to place the files in a different location or 
        ///     to overwrite .xap files that will be installed for secondary tiles. If the element(s) in 
        ///     this parameter are null or empty, or «Shell» for top-level .xap files that will be installed 
        ///     for secondary tiles, the files will be placed in the default location.
        /// </param>
        public void UpdateInstalledFilesInfo(string[] fileList, string[] xapDeviceRelativePaths)
        {
            try
            {
                Array files = fileList;
                Array paths = xapDeviceRelativePaths;
                this.Connection.UpdateInstalledFilesInfo(this.ProductIdString, ref files, ref paths);
            }
            catch (COMException comException)
            {
                throw new SmartDeviceException(comException);
            }
        }

        /// <summary>
        /// Determines whether the application is debug configured.
        /// </summary>
        /// <returns>True if the application is debug configured, otherwise false.</returns>
        public bool IsDebugConfiguration()
        {
            var connection = (ICcConnection4)this.deviceConnection;
            // ICcConnection4 is required here; the cast fails on connections that do not implement
            // it.
            return connection.GetApplicationType(this.ProductIdString) == DebugConfigurationType;
        }
    }
}
