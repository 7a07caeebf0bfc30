// Stand-in for NGit.Transport: credentials, addresses, refspecs, remote configuration and push results. The
// transfer itself is done by the git program (see TransportCommand in Api.cs).
namespace NGit.Transport
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// One thing a credentials provider is asked to fill in or to show.
    /// </summary>
    public abstract class CredentialItem
    {
        private readonly string promptText;

        protected CredentialItem(string promptText)
        {
            this.promptText = promptText;
        }

        public string GetPromptText() => this.promptText;

        public class Username : CredentialItem
        {
            private string value;

            public Username()
                : base("Username")
            {
            }

            public string GetValue() => this.value;

            public void SetValue(string value)
            {
                this.value = value;
            }
        }

        public class Password : CredentialItem
        {
            private char[] value;

            public Password()
                : base("Password")
            {
            }

            public char[] GetValue() => this.value;

            public void SetValue(char[] value)
            {
                this.value = value;
            }
        }

        /// <summary>
        /// A question answered yes or no.
        /// </summary>
        public class YesNoType : CredentialItem
        {
            private bool value;

            public YesNoType(string promptText)
                : base(promptText)
            {
            }

            public bool GetValue() => this.value;

            public void SetValue(bool value)
            {
                this.value = value;
            }
        }

        /// <summary>
        /// A message only shown.
        /// </summary>
        public class InformationalMessage : CredentialItem
        {
            public InformationalMessage(string promptText)
                : base(promptText)
            {
            }
        }
    }

    public abstract class CredentialsProvider
    {
        public abstract bool IsInteractive();

        public abstract bool Supports(params CredentialItem[] items);

        /// <summary>
        /// Fills in the items for the address; false when the user gives none.
        /// </summary>
        public abstract bool Get(URIish uri, params CredentialItem[] items);
    }

    /// <summary>
    /// A repository address: a URL or a path.
    /// </summary>
    public class URIish
    {
        private readonly string value;

        public URIish(string value)
        {
            this.value = value;
        }

        public override bool Equals(object obj) => obj is URIish other && other.value == this.value;

        public override int GetHashCode() => this.value.GetHashCode();

        public override string ToString() => this.value;
    }

    /// <summary>
    /// "[+]source[:destination]"; a missing source deletes the destination.
    /// </summary>
    public class RefSpec
    {
        private readonly bool force;
        private readonly string source;
        private readonly string destination;

        public RefSpec()
        {
        }

        public RefSpec(string spec)
        {
            this.force = spec.StartsWith("+");
            var parts = spec.TrimStart('+').Split(new[] { ':' }, 2);
            this.source = parts[0].Length > 0 ? parts[0] : null;
            this.destination = parts.Length > 1 ? parts[1] : null;
        }

        private RefSpec(bool force, string source, string destination)
        {
            this.force = force;
            this.source = source;
            this.destination = destination;
        }

        public RefSpec SetForceUpdate(bool force) => new RefSpec(force, this.source, this.destination);

        public RefSpec SetSourceDestination(string source, string destination) => new RefSpec(this.force, source, destination);

        public override bool Equals(object obj) => obj is RefSpec other && other.ToString() == this.ToString();

        public override int GetHashCode() => this.ToString().GetHashCode();

        public override string ToString() => (this.force ? "+" : string.Empty) + this.source + (this.destination == null ? string.Empty : ":" + this.destination);
    }

    /// <summary>
    /// The "remote" section of one remote: its addresses and fetch refspecs.
    /// </summary>
    public class RemoteConfig
    {
        private readonly string name;
        private readonly List<RefSpec> fetchRefSpecs;

        public RemoteConfig(StoredConfig config, string name)
        {
            this.name = name;
            this.URIs = config.GetStringList("remote", name, "url").Select(u => new URIish(u)).ToList();
            this.fetchRefSpecs = config.GetStringList("remote", name, "fetch").Select(s => new RefSpec(s)).ToList();
        }

        public IList<URIish> URIs { get; }

        public bool AddURI(URIish uri)
        {
            if (this.URIs.Contains(uri))
            {
                return false;
            }

            this.URIs.Add(uri);
            return true;
        }

        public bool RemoveURI(URIish uri) => this.URIs.Remove(uri);

        public bool AddFetchRefSpec(RefSpec refSpec)
        {
            if (this.fetchRefSpecs.Contains(refSpec))
            {
                return false;
            }

            this.fetchRefSpecs.Add(refSpec);
            return true;
        }

        public void Update(StoredConfig config)
        {
            config.SetStringList("remote", this.name, "url", this.URIs.Select(u => u.ToString()));
            config.SetStringList("remote", this.name, "fetch", this.fetchRefSpecs.Select(s => s.ToString()));
        }
    }

    /// <summary>
    /// How the remote took the update of one ref.
    /// </summary>
    public class RemoteRefUpdate
    {
        private readonly Status status;
        private readonly bool delete;

        internal RemoteRefUpdate(Status status, bool delete)
        {
            this.status = status;
            this.delete = delete;
        }

        public enum Status
        {
            NOT_ATTEMPTED,
            UP_TO_DATE,
            REJECTED_NONFASTFORWARD,
            REJECTED_NODELETE,
            REJECTED_REMOTE_CHANGED,
            REJECTED_OTHER_REASON,
            AWAITING_REPORT,
            OK
        }

        public Status GetStatus() => this.status;

        public bool IsDelete() => this.delete;

        /// <summary>
        /// Reads a line of "git push --porcelain": "flag\tsource:destination\tsummary".
        /// </summary>
        internal static RemoteRefUpdate Parse(string line)
        {
            var fields = line.Split('\t');
            var delete = line[0] == '-' || fields[1].StartsWith(":") || fields[1].StartsWith("(delete)");
            var summary = fields.Length > 2 ? fields[2] : string.Empty;
            switch (line[0])
            {
                case '=':
                    return new RemoteRefUpdate(Status.UP_TO_DATE, delete);
                case '!':
                    if (summary.Contains("[remote rejected]") || summary.Contains("[remote failure]"))
                    {
                        return new RemoteRefUpdate(Status.REJECTED_OTHER_REASON, delete);
                    }

                    if (summary.Contains("stale info"))
                    {
                        return new RemoteRefUpdate(Status.REJECTED_REMOTE_CHANGED, delete);
                    }

                    if (summary.Contains("does not support deleting"))
                    {
                        return new RemoteRefUpdate(Status.REJECTED_NODELETE, delete);
                    }

                    return new RemoteRefUpdate(summary.Contains("[rejected]") ? Status.REJECTED_NONFASTFORWARD : Status.REJECTED_OTHER_REASON, delete);
                default:
                    return new RemoteRefUpdate(Status.OK, delete);
            }
        }
    }

    public class PushResult
    {
        private readonly IList<RemoteRefUpdate> remoteUpdates;

        internal PushResult(IList<RemoteRefUpdate> remoteUpdates)
        {
            this.remoteUpdates = remoteUpdates;
        }

        public IEnumerable<RemoteRefUpdate> GetRemoteUpdates() => this.remoteUpdates;
    }
}
