/*
 * Carries server-side file system change notifications from callers to subscribers. Callers
 * announce created, modified, deleted, renamed or synchronized references through the extension
 * methods or the IServerFileSystemNotification methods. ServerFileSystemNotification turns each
 * call into a ServerFileSystemEventArgs and raises the matching event. Only a rename fills
 * Targets; every other notification leaves it empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Notifications
{
    /// <summary>
    /// Declares the events that will be raised when something on the server side changes
    /// </summary>
    public static class ServerFileSystemNotificationExtensions
    {
        #region Methods

        /// <summary>
        /// The params overloads let callers pass references inline, and the array itself is handed
        /// on as the sequence.
        /// </summary>
        public static void OnCreated(this IServerFileSystemNotification notification, params FileSystemReference[] references)
        {
            notification.OnCreated(references.AsEnumerable());
        }

        public static void OnModified(this IServerFileSystemNotification notification, params FileSystemReference[] references)
        {
            notification.OnModified(references.AsEnumerable());
        }

        public static void OnDeleted(this IServerFileSystemNotification notification, params FileSystemReference[] references)
        {
            notification.OnDeleted(references.AsEnumerable());
        }

        /// <summary>
        /// Wrapping each reference in a one-element array keeps Sources and Targets paired by
        /// position.
        /// </summary>
        public static void OnRenamed(this IServerFileSystemNotification notification, FileSystemReference source, FileSystemReference target)
        {
            notification.OnRenamed(new[] { source }, new[] { target });
        }

        public static void OnSynchronized(this IServerFileSystemNotification notification, params FileSystemReference[] references)
        {
            notification.OnSynchronized(references.AsEnumerable());
        }

        #endregion Methods
    }

    /// <summary>
    /// Provides information on the references that have changed
    /// </summary>
    public class ServerFileSystemEventArgs 
        : EventArgs
    {
        #region Fields

        /// <summary>
        /// Both sequences are stored as given and are not enumerated here, so a lazy sequence is
        /// evaluated each time a handler enumerates it.
        /// </summary>
        private readonly IEnumerable<FileSystemReference> sources;
        private readonly IEnumerable<FileSystemReference> targets;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Targets becomes an empty sequence rather than null, so handlers can enumerate it for
        /// every event kind.
        /// </summary>
        public ServerFileSystemEventArgs(IEnumerable<FileSystemReference> references)
            : this(references, Enumerable.Empty<FileSystemReference>())
        { }

        public ServerFileSystemEventArgs(IEnumerable<FileSystemReference> sources, IEnumerable<FileSystemReference> targets)
        {
            this.sources = sources;
            this.targets = targets;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the references of the resources that have been modified 
        /// </summary>
        public IEnumerable<FileSystemReference> Sources
        {
            get { return sources; }
        }

        /// <summary>
        /// Gets the references of the resources that will replace the current ones 
        /// </summary>
        public IEnumerable<FileSystemReference> Targets
        {
            get { return targets; }
        }

        #endregion Properties
    }

    /// <summary>
    /// Exported under both interfaces it implements, so the same class serves the calls that
    /// announce changes and the events that report them.
    /// </summary>
    [Export(typeof(IServerFileSystemNotification))]
    [Export(typeof(IServerFileSystemEventSource))]
    internal class ServerFileSystemNotification : IServerFileSystemEventSource, IServerFileSystemNotification
    {
        #region Events
        
        public event EventHandler<ServerFileSystemEventArgs> Created;
        public event EventHandler<ServerFileSystemEventArgs> Modified;
        public event EventHandler<ServerFileSystemEventArgs> Deleted;
        public event EventHandler<ServerFileSystemEventArgs> Renamed;
        public event EventHandler<ServerFileSystemEventArgs> Synchronized;

        #endregion Events

        #region Methods
        public void OnCreated(IEnumerable<FileSystemReference> references)
        {
            // The delegate is copied to a local so that unsubscribing between the check and the
            // call cannot cause a NullReferenceException. Event args are built only when at least
            // one handler is attached.
            var handler = Created;
            if (handler != null)
            {
                var args = new ServerFileSystemEventArgs(references);
                handler(this, args);
            }
        }

        public void OnModified(IEnumerable<FileSystemReference> references)
        {
            var handler = Modified;
            if (handler != null)
            {
                var args = new ServerFileSystemEventArgs(references);
                handler(this, args);
            }
        }

        public void OnDeleted(IEnumerable<FileSystemReference> references)
        {
            var handler = Deleted;
            if (handler != null)
            {
                var args = new ServerFileSystemEventArgs(references);
                handler(this, args);
            }
        }

        /// <summary>
        /// Sources and Targets are passed through as given, so pairing them by position relies on
        /// the caller supplying sequences that match.
        /// </summary>
        public void OnRenamed(IEnumerable<FileSystemReference> sources, IEnumerable<FileSystemReference> targets)
        {
            var handler = Renamed;
            if (handler != null)
            {
                var args = new ServerFileSystemEventArgs(sources, targets);
                handler(this, args);
            }
        }

        public void OnSynchronized(IEnumerable<FileSystemReference> references)
        {
            var handler = Synchronized;
            if (handler != null)
            {
                var args = new ServerFileSystemEventArgs(references);
                handler(this, args);
            }
        }

        #endregion Methods
    }
}
