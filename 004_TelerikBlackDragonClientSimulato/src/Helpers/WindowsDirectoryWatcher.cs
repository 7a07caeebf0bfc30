/*
 * Wraps a FileSystemWatcher that reports file and directory changes under a folder and all its
 * subfolders through one Changed event. The watcher is configured once when it is constructed, and
 * no events arrive until Start has set a path and a filter.
 */
using System.ComponentModel.Composition;
using System.IO;

namespace Telerik.BlackDragon.Client.Simulator.Helpers
{
    [Export(typeof(IDirectoryWatcher))]
    class WindowsDirectoryWatcher : IDirectoryWatcher
    {
        private readonly FileSystemWatcher watcher;

        public event FileSystemEventHandler Changed;

        public WindowsDirectoryWatcher()
        {
            watcher = new FileSystemWatcher
                {
                    NotifyFilter =
                        NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite |
                        NotifyFilters.LastAccess,
                    IncludeSubdirectories = true
                };

            // Created, Deleted and Renamed are routed into the same Changed event, so subscribers
            // tell them apart only by the ChangeType in the event args.
            watcher.Changed += (s, e) => this.OnChanged(e);
            watcher.Created += (s, e) => this.OnChanged(e);
            watcher.Deleted += (s, e) => this.OnChanged(e);
            watcher.Renamed += (s, e) => this.OnChanged(e);
        }

        public void Start(string path, string filesFilter)
        {
            this.watcher.Path = path;
            this.watcher.Filter = filesFilter;
            this.watcher.EnableRaisingEvents = true;
        }

        public void Stop()
        {
            // Stop only turns off event raising and keeps the path and filter, so Start can be
            // called again later with new values.
            this.watcher.EnableRaisingEvents = false;
        }

        protected virtual void OnChanged(FileSystemEventArgs args)
        {
            if (this.Changed != null)
            {
                this.Changed(this, args);
            }   
        }
    }
}
