/*
 * Exercises the protected pending-operations handler of the LiveSync controller through a small
 * subclass. A list-backed registry holds one LiveSync context, and a file provider serves ignore
 * files from memory. In the first test, flushing a change to .abignore rebuilds the context's
 * FileFilter from the file's current text. In the second test a fake device logs every method
 * name, so the batch calls made around a failing operation can be checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.IO;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.Controllers;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.Package
{
    /// <summary>
    /// When an ignore-pattern file of a project changes, the LiveSync controller builds the
    /// project's file filter again, so files it now ignores stop reaching the devices.
    /// </summary>
    public class LiveSyncFilterTests
    {
        /// <summary>
        /// A root of its own, kept apart from other tests in the temp folder.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "LiveSyncFilterTests");

        [Fact]
        public async Task AChangedIgnoreFileRebuildsTheFilterOfItsProject()
        {
            var files = new ProjectFiles();
            // Only the root directory is given. The filter is built from the ignore files found
            // under it.
            var context = new LiveSyncContext(null, null, FileSystemReference.CreateDirectory(Root));
            var controller = new Controller
            {
                LiveSyncRegistry = new Contexts { context },
                FilterFactory = new LiveSyncFilesFilterFactory { FileContentsProvider = files },
            };

            files.Add(".abignore", "*.md");
            // Flushing a change to .abignore builds a filter from "*.md", so README.md is dropped.
            await controller.Flush(File(".abignore"));

            Assert.False(context.FileFilter(File("README.md")));
            Assert.True(context.FileFilter(File("index.html")));

            files.Add(".abignore", "*.html");
            // The ignore text changed, but the flushed path is another file, so the old filter
            // stays and README.md is still dropped.
            await controller.Flush(File(Path.Combine("scripts", "notes.txt")));
            Assert.False(context.FileFilter(File("README.md")));

            // Flushing .abignore again picks up "*.html": README.md comes back and index.html is
            // dropped.
            await controller.Flush(File(".abignore"));
            Assert.True(context.FileFilter(File("README.md")));
            Assert.False(context.FileFilter(File("index.html")));
        }

        /// <summary>
        /// A batch of changes is framed on the devices by a begin and an end, and the end comes even when one change
        /// fails to reach them.
        /// </summary>
        [Fact]
        public async Task AChangeThatFailsStillEndsTheBatchOnTheDevices()
        {
            var calls = new List<string>();
            var device = Answers<IRemoteStorage>.With(call =>
            {
                calls.Add(call.MethodName);
                // CanProcess answers true, so the device takes every file. Every other call
                // returns null.
                return call.MethodName == "CanProcess" ? true : null;
            });
            var controller = new Controller { StorageRegistry = Answers<IRemoteStorageRegistry>.With(call => new[] { device }) };
            var operations = new Dictionary<FileSystemReference, Action>
            {
                { File("index.html"), () => throw new IOException("The device cannot be reached.") },
                { File("style.css"), () => { } },
            };

            // The operation's exception must propagate out of the handler.
            await Assert.ThrowsAsync<IOException>(() => controller.Run(operations));
            // CanProcess calls are ignored here. The batch must open and close exactly once
            // despite the failure.
            Assert.Equal(new[] { "BeginBatchOperation", "EndBatchOperation" }, calls.Where(name => name != "CanProcess"));
        }

        private static FileSystemReference File(string relativePath) => FileSystemReference.Create(Path.Combine(Root, relativePath));

        private class Controller : LiveSyncController
        {
            /// <summary>
            /// Submits one no-op operation for the changed path, which is enough to trigger the
            /// handler's reaction to that path.
            /// </summary>
            public Task Flush(FileSystemReference changed) =>
                this.HandlePendingOperationsCoreAsync(new Dictionary<FileSystemReference, Action> { { changed, () => { } } });

            public Task Run(IDictionary<FileSystemReference, Action> operations) => this.HandlePendingOperationsCoreAsync(operations);
        }

        private class Contexts : List<ILiveSyncContext>, ILiveSyncRegistry
        {
            /// <summary>
            /// Neither event is ever raised by this list.
            /// </summary>
            public event EventHandler<EventArgs<ILiveSyncContext>> Registered;

            public event EventHandler<EventArgs<ILiveSyncContext>> Unregistered;

            public IEnumerable<ILiveSyncContext> Items => this;

            public void Register(ILiveSyncContext instance) => this.Add(instance);

            public void Unregister(ILiveSyncContext instance) => this.Remove(instance);
        }

        private class ProjectFiles : IFileContentsProvider
        {
            private readonly Dictionary<string, string> files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            /// <summary>
            /// Overwrites any earlier text, so a test can change an ignore file between flushes.
            /// </summary>
            public void Add(string relativePath, string text) => this.files[Path.Combine(Root, relativePath)] = text;

            public Task<IFileContents> GetContentsAsync(FileSystemReference reference)
            {
                string text;
                // An unknown path throws FileNotFoundException instead of returning empty
                // contents.
                if (!this.files.TryGetValue(reference.Path, out text))
                {
                    throw new FileNotFoundException(reference.Path);
                }

                return Task.FromResult<IFileContents>(new MemoryFileContents(text));
            }
        }
    }
}
