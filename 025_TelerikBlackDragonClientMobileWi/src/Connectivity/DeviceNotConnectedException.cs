namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Connectivity
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;

    /// <summary>
    /// An exception for situations in which the device is not connected.
    /// </summary>
    [Serializable]
    public class DeviceNotConnectedException : SmartDeviceException
    {
        /// <summary>
        /// This HRESULT is attached to the exception when it is built from a message alone.
        /// </summary>
        private const int ErrorDeviceNotConnected = -2147023729;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceNotConnectedException"/> class.
        /// </summary>
        public DeviceNotConnectedException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceNotConnectedException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public DeviceNotConnectedException(string message)
            : base(message, ErrorDeviceNotConnected)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceNotConnectedException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public DeviceNotConnectedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceNotConnectedException"/> class.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public DeviceNotConnectedException(COMException exception)
            : base(exception)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceNotConnectedException"/> class.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        protected DeviceNotConnectedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
