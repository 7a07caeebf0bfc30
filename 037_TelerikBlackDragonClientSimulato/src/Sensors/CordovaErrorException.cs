using System;

namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    /// <summary>
    /// Exception class for sensor operations.
    /// </summary>
    public class CordovaErrorException : Exception
    {
        /// <summary>
        /// Gets the callback error code (if applicable).
        /// </summary>
        public object ErrorMessage { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CordovaErrorException"/> class.
        /// </summary>
        /// <param name="errorMessage">The error message.</param>
        public CordovaErrorException(object errorMessage)
        {
            // The value is passed on as the error payload, for example a CordovaFileError code; it
            // is not used as the exception's Message.
            this.ErrorMessage = errorMessage;
        }
    }
}
