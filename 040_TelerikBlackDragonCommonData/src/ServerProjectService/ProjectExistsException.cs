/*
 * Exception for creating a project whose name the account already uses; it carries a fixed reason
 * phrase, and its message is either supplied by the caller or the default text.
 */
using System;
using System.Runtime.Serialization;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data.ServerProjectService
{
    [Serializable]
    [ReasonPhrase("Project Already Exists")]
    public class ProjectExistsException : Exception
    {
        private const string DefaultErrorMessage = "Unable to complete the operation. The current account already contains a project with the same name.";

        public ProjectExistsException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The parameterless form falls back to the default message.
        /// </summary>
        public ProjectExistsException()
            : base(DefaultErrorMessage)
        {
        }

        protected ProjectExistsException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
