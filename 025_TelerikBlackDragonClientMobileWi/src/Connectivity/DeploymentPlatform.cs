namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Connectivity
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    using Telerik.BlackDragon.Common;

    using Microsoft.VisualStudio.DeviceConnectivity.Interop;

    /// <summary>
    ///     Represents a communication platform
    /// </summary>
    internal class DeploymentPlatform
    {
        private readonly DatastoreManager datastoreManager;

        private readonly ICcPlatform platform;

        public string Id { get; private set; }

        public string Name => this.PlatformCcObject.Name;

        private ICcObject PlatformCcObject
        {
            get
            {
                return (ICcObject)this.platform;
            }
        }

        private ICcObjectContainer DeviceContainer
        {
            get
            {
                // Null when the platform exposes no device container; both lookups below then find
                // no devices.
                return this.platform.DeviceContainer as ICcObjectContainer;
            }
        }

        /// <summary>
        ///     Initializes a new instance of a class that describes the platform.
        /// </summary>
        /// <param name="datastoreManager">The Visual Studio device connectivity data store.</param>
        /// <param name="platform">
        ///     The interface used to retrieve information about a communication platform.
        /// </param>
        internal DeploymentPlatform(DatastoreManager datastoreManager, ICcPlatform platform)
        {
            this.datastoreManager = datastoreManager;
            this.platform = platform;
            this.Id = this.PlatformCcObject.ID;
        }

        /// <summary>
        ///     Gets a device given its ID. If there is no device found, an exception is thrown.
        /// </summary>
        /// <param name="deviceId">
        ///     Unique identifier of a specific device.
        /// </param>
        /// <returns>
        ///     The SmartDevice object.
        /// </returns>
        /// <exception cref="DeviceNotFoundException">
        ///     If the device is not available.
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "The argument is checked by the Argument.MustNotBeNull method, but the build tools pick up on that.")]
        public WP8Connection GetConnection(string deviceId)
        {
            Argument.MustNotBeNull(deviceId, "deviceId");

            if (this.DeviceContainer != null)
            {
                // The device id match ignores case.
                var device = this.DeviceContainer.FirstOrDefault(c => deviceId.Equals(c.ID, StringComparison.InvariantCultureIgnoreCase));
                if (device != null)
                {
                    return new WP8Connection(this.datastoreManager, this, (ICcDevice)device);
                }
            }

            // Reached both when there is no container and when no device has the id.
            throw new DeviceNotFoundException();
        }

        /// <summary>
        ///     Gets all Windows Phone emultor connections installed in the platform.
        /// </summary>
        /// <returns>
        ///     An enumerable of all Windows Phone emulators connect
        /// </returns>
        public IEnumerable<WP8Connection> GetEmulatorConnections()
        {
            if (this.DeviceContainer != null)
            {
                // Pseudo devices are excluded even when flagged as emulators.
                return this.DeviceContainer
                    .ObjectsOfType<ICcDevice>()
                    .Where(c => c.IsEmulator() && !c.IsPseudoDevice())
                    .Select(d => new WP8Connection(this.datastoreManager, this, d))
                    .ToArray();
            }

            return Enumerable.Empty<WP8Connection>();
        }

        /// <summary>
        /// Checks if this platform is equal to other one.
        /// </summary>
        /// <param name="obj">The other <see cref="DeploymentPlatform"/>.</param>
        /// <returns><b>true</b> if this platform is the same as the other one, otherwise, return <b>false</b>.</returns>
        public override bool Equals(object obj)
        {
            var other = obj as DeploymentPlatform;
            // Platform ids are compared case sensitively, unlike device ids.
            return !ReferenceEquals(other, null) && this.Id == other.Id;
        }

        /// <summary>
        /// Gets the hash code of this platform.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }

        /// <summary>
        /// Gets the property for the <see cref="DeploymentPlatform"/>
        /// </summary>
        /// <param name="propertyName">Property name to retreive.</param>
        /// <returns>Return the value for the property or empty if not found.</returns>
        public string GetProperty(string propertyName)
        {
            return this.PlatformCcObject.GetProperty(propertyName);
        }

        /// <summary>
        /// Converts the <see cref="DeploymentPlatform"/> to a meaningful string.
        /// </summary>
        /// <returns>The <see cref="DeploymentPlatform.Name"/> of the platform.</returns>
        public override string ToString()
        {
            return this.Name;
        }
    }
}
