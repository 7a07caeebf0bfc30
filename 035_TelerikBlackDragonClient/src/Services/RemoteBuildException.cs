/*
 * An exception that requires both a message and an inner exception.
 */
using System;

namespace Telerik.BlackDragon.Client.Services
{
    public class RemoteBuildException : Exception
    {
        public RemoteBuildException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
