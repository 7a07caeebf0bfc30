namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    using System;

    /// <summary>
    /// Represents a <see cref="Exception"/> that could occur while an Android virtual device is being parsed.
    /// </summary>
    public class ConfigFileParseException : Exception
    {
        /// <summary>
        /// Ends in a newline so any message added after it starts on its own line.
        /// </summary>
        private const string DefaultMessage = "AndroidVirtualDevice's configuration file has incorrect data format!\n";

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigFileParseException"/> class.
        /// </summary>
        public ConfigFileParseException()
            : base(DefaultMessage)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigFileParseException"/> class with a specified
        /// error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ConfigFileParseException(string message)
            : base(DefaultMessage + message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigFileParseException"/> class with a specified
        /// error message and a reference to the inner <see cref="System.Exception"/> that is the cause of this
        /// exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference if
        /// no inner exception is specified.</param>
        public ConfigFileParseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
