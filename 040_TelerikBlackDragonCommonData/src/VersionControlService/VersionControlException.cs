/*
 * A family of serializable version control exceptions, all derived from HttpWebException through
 * VersionControlException. The base passes a message, a null second argument and an HTTP status
 * code to HttpWebException. Every subclass constructor that takes a message fixes that code at
 * InternalServerError. Because of this, callers tell these failures apart by exception type rather
 * than by status. Each class also has a protected constructor that the serialization runtime uses
 * to rebuild it.
 */
namespace Telerik.BlackDragon.Common.Data.VersionControlService
{
    using System;
    using System.Runtime.Serialization;
    using System.Net;

    [Serializable]
    public class VersionControlException : HttpWebException
    {
        /// <summary>
        /// Leaves the message and status to HttpWebException's parameterless constructor.
        /// </summary>
        public VersionControlException()
        {
        }

        /// <summary>
        /// The status defaults to InternalServerError, so new VersionControlException("msg")
        /// carries a 500 status unless another HttpStatusCode is passed.
        /// </summary>
        public VersionControlException(string errorMessage, HttpStatusCode code = HttpStatusCode.InternalServerError)
            : base(errorMessage, null, code)
        {
        }

        /// <summary>
        /// Subclasses chain their protected deserialization constructors through here to the
        /// HttpWebException one.
        /// </summary>
        protected VersionControlException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }

    [Serializable]
    public class BranchNotMergedException : VersionControlException
    {
        /// <summary>
        /// This subclass has no public parameterless constructor, so it can only be created
        /// directly with a message.
        /// </summary>
        public BranchNotMergedException(string errorMessage)
            : base(errorMessage, HttpStatusCode.InternalServerError)
        {
        }

        protected BranchNotMergedException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }

    [Serializable]
    public class NotAuthorizedException : VersionControlException
    {
        /// <summary>
        /// This parameterless form, like the matching ones in the later subclasses, goes through
        /// the base parameterless path and skips the status default.
        /// </summary>
        public NotAuthorizedException() : base()
        {
        }

        public NotAuthorizedException(string errorMessage)
            : base(errorMessage, HttpStatusCode.InternalServerError)
        {
        }

        protected NotAuthorizedException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }

    [Serializable]
    public class InvalidRemoteException : VersionControlException
    {
        public InvalidRemoteException() : base()
        {
        }

        public InvalidRemoteException(string errorMessage)
            : base(errorMessage, HttpStatusCode.InternalServerError)
        {
        }

        protected InvalidRemoteException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }

    [Serializable]
    public class MergeConflictsException : VersionControlException
    {
        public MergeConflictsException() : base()
        {
        }

        public MergeConflictsException(string errorMessage)
            : base(errorMessage, HttpStatusCode.InternalServerError)
        {
        }

        protected MergeConflictsException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }

    [Serializable]
    public class PushRejectedException : VersionControlException
    {
        public PushRejectedException() : base()
        {
        }

        public PushRejectedException(string errorMessage)
            : base(errorMessage, HttpStatusCode.InternalServerError)
        {
        }

        protected PushRejectedException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }

    [Serializable]
    public class RemoteConnectionException : VersionControlException
    {
        public RemoteConnectionException() : base()
        {
        }

        public RemoteConnectionException(string errorMessage)
            : base(errorMessage, HttpStatusCode.InternalServerError)
        {
        }

        protected RemoteConnectionException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }

    [Serializable]
    public class RepositoryNotFoundException : VersionControlException
    {
        /// <summary>
        /// This subclass has no message constructor, so the message and status come from the base
        /// parameterless path.
        /// </summary>
        public RepositoryNotFoundException() : base()
        {
        }

        protected RepositoryNotFoundException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }
    }
}
