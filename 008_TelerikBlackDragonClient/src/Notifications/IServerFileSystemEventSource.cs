/*
 * Raises events as files on the server are created, modified, deleted, renamed or synchronized,
 * each carrying ServerFileSystemEventArgs.
 */
using System;

namespace Telerik.BlackDragon.Client.Notifications
{
    public interface IServerFileSystemEventSource
    {
        event EventHandler<ServerFileSystemEventArgs> Created;
        event EventHandler<ServerFileSystemEventArgs> Modified;
        event EventHandler<ServerFileSystemEventArgs> Deleted;
        event EventHandler<ServerFileSystemEventArgs> Renamed;
        event EventHandler<ServerFileSystemEventArgs> Synchronized;
    }
}
