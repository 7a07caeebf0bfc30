namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Connectivity
{
    using System;
    using System.Runtime.InteropServices;
    using System.Runtime.Serialization;

    /// <summary>
    /// Exceptions thrown by the Datastore
    /// </summary>
    [Serializable]
    public class DatastoreException : SmartDeviceException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DatastoreException"/> class.
        /// </summary>
        public DatastoreException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatastoreException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public DatastoreException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatastoreException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="hresult">The hresult.</param>
        public DatastoreException(string message, int hresult)
            : base(message, hresult)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatastoreException"/> class.
        /// </summary>
        /// <param name="ex">COM exception caught.</param>
        internal DatastoreException(COMException ex)
            : base(ex)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatastoreException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public DatastoreException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DatastoreException"/> class.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        protected DatastoreException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
