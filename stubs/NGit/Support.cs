// Stand-in for Sharpen (the Java runtime shim NGit is built on) and for NGit's small support types: the output
// streams, file-system settings, message texts and error types the code names.
namespace Sharpen
{
    using System.IO;

    /// <summary>
    /// A byte sink, as Java's OutputStream.
    /// </summary>
    public abstract class OutputStream
    {
        public abstract void Write(byte[] buffer, int offset, int count);
    }

    /// <summary>
    /// The connection ended before the end of the data.
    /// </summary>
    public class EOFException : IOException
    {
        public EOFException(string message)
            : base(message)
        {
        }
    }
}

namespace NGit.Util.IO
{
    using Sharpen;

    /// <summary>
    /// An output that refuses writing; given where only the scan of a diff is wanted.
    /// </summary>
    public sealed class DisabledOutputStream : OutputStream
    {
        public static readonly DisabledOutputStream INSTANCE = new DisabledOutputStream();

        private DisabledOutputStream()
        {
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new System.InvalidOperationException("Writing is disabled.");
        }
    }
}

namespace NGit.Util
{
    /// <summary>
    /// The file system's settings; the user's home holds the global git configuration.
    /// </summary>
    public class FS
    {
        public static readonly FS DETECTED = new FS();

        internal string UserHome { get; private set; }

        public FS SetUserHome(string path)
        {
            this.UserHome = path;
            return this;
        }
    }
}

namespace NGit.Internal
{
    /// <summary>
    /// The library's message texts that callers compare with.
    /// </summary>
    public class JGitText
    {
        private static readonly JGitText Instance = new JGitText();

        public string notAuthorized = "not authorized";

        public string smartHTTPPushDisabled = "smart HTTP push disabled";

        public string remoteDoesNotSupportSmartHTTPPush = "remote does not support smart HTTP push";

        public static JGitText Get() => Instance;
    }
}

namespace NGit.Errors
{
    using System;
    using System.IO;

    public class TransportException : IOException
    {
        public TransportException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The remote repository does not exist at the given address.
    /// </summary>
    public class NoRemoteRepositoryException : TransportException
    {
        public NoRemoteRepositoryException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// The folder holds no repository.
    /// </summary>
    public class RepositoryNotFoundException : Exception
    {
        public RepositoryNotFoundException(string path)
            : base("repository not found: " + path)
        {
        }
    }

    public class NotSupportedException : Exception
    {
        public NotSupportedException(string message)
            : base(message)
        {
        }
    }
}

namespace NGit.Api.Errors
{
    using System;

    /// <summary>
    /// An operation failed; git's own message is the text.
    /// </summary>
    public class JGitInternalException : Exception
    {
        public JGitInternalException(string message, Exception cause = null)
            : base(message, cause)
        {
        }
    }

    /// <summary>
    /// A branch to delete is not merged.
    /// </summary>
    public class NotMergedException : Exception
    {
        public NotMergedException(string message)
            : base(message)
        {
        }
    }
}
