/*
 * Exception with the standard constructor set, thrown by WP8ConnectionProvider when no supported
 * device connectivity interop assembly could be loaded.
 */
using System;
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.Connectivity
{
    class SdkNotInstalledException : Exception
    {
        public SdkNotInstalledException()
            : base()
        {
        }

        public SdkNotInstalledException(string message)
            : base(message)
        {
        }

        public SdkNotInstalledException(string message, Exception innerException)
            : base(message, innerException)

        {
        }

        protected SdkNotInstalledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
