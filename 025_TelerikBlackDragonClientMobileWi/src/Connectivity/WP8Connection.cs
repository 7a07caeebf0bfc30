namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Connectivity
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using ComTypes = System.Runtime.InteropServices.ComTypes;


    using Microsoft.VisualStudio.DeviceConnectivity.Interop;

    /// <summary>
    /// Represents a SmartDevice connectivity
    /// </summary>
    internal class WP8Connection
    {
        /// <summary>
        /// The device handle is fixed at construction, so Id, Name and equality never change for
        /// the life of this object.
        /// </summary>
        private readonly ICcDevice device;

        private readonly DeploymentPlatform platform;

        private readonly DatastoreManager datastoreManager;

        /// <summary>
        /// Null until Connect succeeds and again after Disconnect; every operation that needs the
        /// device goes through CheckConnection, which treats null as not connected.
        /// </summary>
        private ConManServer conmanServer;

        public string Id { get; private set; }

        public Version OSVersion { get; private set; }

        public string Name => this.ICcDeviceObject.Name;

        private ICcObject ICcDeviceObject
        {
            get
            {
                return (ICcObject)this.device;
            }
        }

        private ICcConnection3 Connection
        {
            get
            {
                return (ICcConnection3)this.conmanServer;
            }
        }

        /// <summary>
        ///     Gets the communication <see cref="DeploymentPlatform" />.
        /// </summary>
        public DeploymentPlatform Platform
        {
            get
            {
                return this.platform;
            }
        }

        internal WP8Connection(
            DatastoreManager datastoreManager,
            DeploymentPlatform platform,
            ICcDevice device)
        {
            this.datastoreManager = datastoreManager;
            this.platform = platform;
            this.device = device;
            // Id is read once here so that Equals and GetHashCode stay stable even if the COM
            // object later fails.
            this.Id = this.ICcDeviceObject.ID;
        }

        /// <summary>
        /// Sets a connection with the device
        /// </summary>
        public void Connect()
        {
            try
            {
                // The timeout is ignored but mandatory parameter for GetConnection
                const uint Timeout = 1000;

                string connectionType;
                
                // A new connection object replaces any earlier one; the out connectionType is not
                // used.
                conmanServer = datastoreManager.ConmanObject.GetConnection(device, Timeout, null, out connectionType);
                ((ICcConnection)this.conmanServer).ConnectDevice();

                var platformInfo = default(tagPlatformInfo);
                ((ICcConnection)this.conmanServer).GetSystemInfo(out platformInfo);

                // Only major and minor are kept, for example 8 and 0 give Version 8.0, so build
                // and revision are always unset.
                this.OSVersion = new Version((int)platformInfo.m_OSMajor, (int)platformInfo.m_OSMinor);
            }
            catch (COMException comException)
            {
                throw new SmartDeviceException(comException);
            }
            catch (FileLoadException fileLoadException)
            {
                // The HRESULT of the load failure is carried over so callers can tell it apart
                // from COM failures.
                throw new SmartDeviceException(
                    fileLoadException.Message,
                    Marshal.GetHRForException(fileLoadException));
            }
            catch (FileNotFoundException fileNotFounfException)
            {
                throw new SmartDeviceException("File not found", fileNotFounfException);
            }
        }
        
        /// <summary>
        /// Disconnect the Windows Phone emulator
        /// This method only sets to null the conman server
        /// </summary>
        public void Disconnect()
        {
            // Disconnecting an already dropped connection does nothing, so this is safe to call
            // more than once.
            if (this.IsConnected())
            {
                try
                {
                    // No call is made on the device here; the connection is only forgotten, and
                    // IsConnected then returns false.
                    this.conmanServer = null;
                }
                catch (COMException comException)
                {
                    throw new SmartDeviceException(comException);
                }
            }
        }

        /// <summary>
        /// Gets installed application indexed by their ProductId
        /// </summary>
        /// <returns>installed applications</returns>
        public IEnumerable<WP8RemoteApplication> GetInstalledApplications()
        {
            this.CheckConnection();

            try
            {
                Array productIds;
                Array instanceIds;
                this.Connection.GetInstalledApplicationIDs(
                    out productIds,
                    out instanceIds);

                // The COM layer returns untyped arrays; anything other than string arrays falls
                // through to the empty result.
                var productIdStringArray = productIds as string[];
                var instanceIdsStringArray = instanceIds as string[];

                if (productIdStringArray != null && instanceIdsStringArray != null)
                {
                    // Zip pairs product and instance ids by position and stops at the shorter
                    // array, so unmatched trailing ids are dropped.
                    var applicationIdentifiers =
                        productIdStringArray.Zip(
                            instanceIdsStringArray,
                            ApplicationsIdentifiers.Create);

                    // The result is lazy: the ids are parsed only when enumerated, so a malformed
                    // id throws then, outside the catch above.
                    return applicationIdentifiers.Select(
                        appIndetifier => 
                        new WP8RemoteApplication(conmanServer, appIndetifier.ProductId, appIndetifier.InstanceId, OSVersion));
                }
            }
            catch
            {
            }

            return Enumerable.Empty<WP8RemoteApplication>();
        }

        /// <summary>
        ///     Gets a remote application on the device
        /// </summary>
        /// <param name="productId">
        ///     The product Id.
        /// </param>
        /// <returns>
        ///     The <see cref="WP8RemoteApplication" />.
        /// </returns>
        /// <exception cref="SmartDeviceException">
        ///     If the application is not installed
        /// </exception>
        public WP8RemoteApplication GetApplication(Guid productId)
        {
            if (this.IsApplicationInstalled(productId))
            {
                // Only the product id is known here, so it is also used as the instance id.
                return new WP8RemoteApplication(this.conmanServer, productId, productId, this.OSVersion);
            }
            else
            {
                throw new SmartDeviceException(string.Format(
                    "Cannot find application with product id {0}.", 
                    productId));
            }
        }

        /// <summary>
        ///     Checks if an application with given product id is already installed on the device
        /// </summary>
        /// <param name="productId">
        /// The product Id of the application.
        /// </param>
        /// <returns>
        /// True if the application is already installed.
        /// </returns>
        public bool IsApplicationInstalled(Guid productId)
        {
            this.CheckConnection();
            // The device expects ids in braced form, for example
            // {00000000-0000-0000-0000-000000000000}.
            return this.Connection.IsApplicationInstalled(FormatWithBraces(productId));
        }

        public WP8RemoteApplication InstallApplication(
            Guid productId,
            Guid instanceId,
            string applicationGenre,
            string iconPath,
            string xapPackage)
        {
            this.CheckConnection();

            try
            {
                this.Connection.InstallApplication(
                        FormatWithBraces(productId),
                        FormatWithBraces(instanceId),
                        applicationGenre,
                        iconPath,
                        xapPackage);

                return new WP8RemoteApplication(
                    this.conmanServer,
                    productId,
                    instanceId,
                    this.OSVersion);
            }
            catch (COMException comException)
            {
                throw new SmartDeviceException(comException);
            }
        }

        /// <summary>
        /// Gets the endpoints for a given service port.
        /// This method retrieves the control channel source IP, the destination IP for a given port and
        /// the destination port from the emulator control service.
        /// </summary>
        /// <param name="servicePort">The service port used for establishing the control channel.</param>
        /// <param name="sourceIp">Source IP of the loopback connection over the service port.</param>
        /// <param name="destinationIp">Destination IP of the loopback connection over the service port.</param>
        /// <param name="destinationPort">Destination port of the loopback connection.</param>
        public void GetEndPoints(int servicePort, out string sourceIp, out string destinationIp, out int destinationPort)
        {
            this.CheckConnection();
            // The out values are preset so they are defined even when the COM call throws.
            sourceIp = string.Empty;
            destinationIp = string.Empty;
            destinationPort = 0;

            try
            {
                // ICcConnection4 is needed for endpoint lookup; the cast throws
                // InvalidCastException, not a SmartDeviceException, if the connection lacks it.
                var connection = (ICcConnection4)this.conmanServer;
                connection.GetEndPoints(servicePort, out sourceIp, out destinationIp, out destinationPort);
            }
            catch (COMException comException)
            {
                throw new SmartDeviceException(comException);
            }
        }

        /// <summary>
        /// Verifies that the connection with the emulator is established.
        /// </summary>
        /// <returns><c>true</c>, if the connection is established, otherwise <c>false</c>.</returns>
        public bool IsConnected()
        {
            try
            {
                if (this.conmanServer != null)
                {
                    // A COM failure while asking the device is reported as not connected rather
                    // than thrown.
                    bool isDeviceConnected = ((ICcConnection)this.conmanServer).IsConnected();
                    return isDeviceConnected;
                }
            }
            catch (COMException)
            {
            }

            return false;
        }

        /// <summary>
        ///     Checks if two SmartDevice connectivity objects are equal
        /// </summary>
        /// <param name="obj">
        /// The other <see cref="WP8Connection" />.
        /// </param>
        /// <returns>
        ///     <b>true</b> if the two <see cref="WP8Connection" /> objects are the same, 
        ///     otherwise, return <b>false</b>.
        /// </returns>
        public override bool Equals(object obj)
        {
            var other = obj as WP8Connection;
            // Ids are compared ignoring case, matching how DeploymentPlatform looks devices up.
            return !ReferenceEquals(other, null) && this.Id.Equals(other.Id, StringComparison.InvariantCultureIgnoreCase);
        }

        public override string ToString()
        {
            return this.Name;
        }

        public override int GetHashCode()
        {
            // The hash is case sensitive while Equals is not, so ids differing only in case can
            // land in different buckets.
            return this.Id.GetHashCode();
        }
        
        /// <summary>
        /// Gets a property
        /// </summary>
        /// <param name="propertyName">
        /// Name of the property to get
        /// </param>
        /// <returns>
        /// Value of the property
        /// </returns>
        public string GetProperty(string propertyName)
        {
            return this.ICcDeviceObject.GetProperty(propertyName);
        }

        private static string FormatWithBraces(Guid guid)
        {
            // Format "B" gives the 38 character braced form the device API uses.
            return guid.ToString("B");
        }

        private void CheckConnection()
        {
            if (!this.IsConnected())
            {
                throw new DeviceNotConnectedException("The device connectivity is lost. Reconnect the device.");
            }
        }
        
        private class ApplicationsIdentifiers
        {
            public Guid ProductId { get; private set; }

            public Guid InstanceId { get; private set; }
            
            private ApplicationsIdentifiers(string productId, string instanceId)
            {
                // Guid.Parse throws FormatException on a malformed id.
                this.ProductId = Guid.Parse(productId);
                this.InstanceId = Guid.Parse(instanceId);
            }
            
            public static ApplicationsIdentifiers Create(string productId, string instanceId)
            {
                return new ApplicationsIdentifiers(productId, instanceId);
            }
        }
    }
}
