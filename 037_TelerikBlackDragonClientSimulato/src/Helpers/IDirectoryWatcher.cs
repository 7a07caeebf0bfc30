/*
 * Watches files under a path that match a filter, raising Changed.
 */
using System.IO;

namespace Telerik.BlackDragon.Client.Simulator.Helpers
{
    public interface IDirectoryWatcher
    {
        event FileSystemEventHandler Changed;

        void Start(string path, string filesFilter);

        void Stop();
    }
}
