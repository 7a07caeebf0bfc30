namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Connectivity
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;

    /// <summary>
    /// A failure of the device connectivity layer; one built from a COM failure keeps its HRESULT.
    /// </summary>
    [Serializable]
    public class SmartDeviceException : Exception
    {
        public SmartDeviceException()
        {
        }

        public SmartDeviceException(string message)
            : base(message)
        {
        }

        public SmartDeviceException(string message, int hresult)
            : base(message)
        {
            this.HResult = hresult;
        }

        internal SmartDeviceException(COMException ex)
            : base(ex.Message, ex)
        {
            this.HResult = ex.ErrorCode;
        }

        public SmartDeviceException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected SmartDeviceException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The HRESULT of the failure, e.g. the device's developer-lock code.
        /// </summary>
        public int ErrorCode
        {
            get { return this.HResult; }
        }
    }

    /// <summary>
    /// No platform in the datastore has the requested id.
    /// </summary>
    [Serializable]
    public class PlatformNotFoundException : SmartDeviceException
    {
        public PlatformNotFoundException()
        {
        }

        protected PlatformNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// No device of the platform has the requested id.
    /// </summary>
    [Serializable]
    public class DeviceNotFoundException : SmartDeviceException
    {
        public DeviceNotFoundException()
        {
        }

        protected DeviceNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }

    /// <summary>
    /// A device or platform object has no property of the requested name.
    /// </summary>
    [Serializable]
    public class PropertyNotFoundException : SmartDeviceException
    {
        public PropertyNotFoundException(string message, string propertyName)
            : base(message)
        {
            this.PropertyName = propertyName;
        }

        protected PropertyNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public string PropertyName { get; private set; }
    }
}
