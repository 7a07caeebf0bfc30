/*
 * Tests LiveSync from the project's files to a device: the ignore-file filter, the Windows Phone
 * link, which files a storage accepts, and how saves are batched. Each test builds its pieces
 * directly over an in-memory file table and a temp-folder root. DeviceStorage overrides every
 * device operation so that it only logs a line to Calls, and the tests compare that log with the
 * expected sequence. RunBatchAsync subscribes to the batch-completed event before it runs the
 * storage calls. It then waits up to ten seconds for that event, so every later assertion sees a
 * finished batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Tests.Client;
using Xunit;

namespace Telerik.BlackDragon.Tests.Mobile
{
    public class LiveSyncTests
    {
        /// <summary>
        /// Every reference in these tests sits under this root, so CreateRelativePath turns
        /// Root/index.js into "index.js" in the logged calls.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "App");

        /// <summary>
        /// Project files as the editor hands them out: only the ones given exist.
        /// </summary>
        private class ProjectFiles : IFileContentsProvider
        {
            /// <summary>
            /// Keys are full paths and compared without case, so a lookup by reference.Path matches
            /// an entry added with a relative path, whatever its case.
            /// </summary>
            private readonly Dictionary<string, string> files = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            /// <summary>
            /// Returns itself so files can be chained. Adding the same path again overwrites its
            /// text.
            /// </summary>
            public ProjectFiles Add(string relativePath, string text)
            {
                this.files[Path.Combine(Root, relativePath)] = text;
                return this;
            }

            public Task<IFileContents> GetContentsAsync(FileSystemReference reference)
            {
                string text;
                // A path never added throws FileNotFoundException instead of returning empty
                // contents.
                if (!this.files.TryGetValue(reference.Path, out text))
                {
                    throw new FileNotFoundException(reference.Path);
                }

                return Task.FromResult<IFileContents>(new MemoryFileContents(text));
            }
        }

        /// <summary>
        /// A device storage that records what reaches the device.
        /// </summary>
        internal class DeviceStorage : RemoteStorageBase
        {
            /// <summary>
            /// One entry per device operation, in call order, written as the verb followed by paths
            /// relative to the root.
            /// </summary>
            public readonly List<string> Calls = new List<string>();

            public DeviceStorage(ILiveSyncContext context, string configuration, DevicePlatform platform)
                : base(context, configuration, platform)
            {
            }

            /// <summary>
            /// By default a save succeeds at once. A test replaces this to make chosen saves fail.
            /// </summary>
            public Func<FileSystemReference, Task> OnSave = reference => Task.FromResult(0);

            protected override Task CompleteBatchAsync(bool projectDeployed)
            {
                // The flag is logged through bool.ToString, so the entries read "complete True" or
                // "complete False".
                this.Calls.Add("complete " + projectDeployed);
                return Task.FromResult(0);
            }

            protected override Task SaveCoreAsync(FileSystemReference reference, IFileContents contents)
            {
                // The save is logged before OnSave runs, so a save that then fails still shows up
                // in Calls.
                this.Calls.Add("save " + reference.CreateRelativePath(this.RootReference));
                return this.OnSave(reference);
            }

            protected override Task DeleteCoreAsync(FileSystemReference reference)
            {
                this.Calls.Add("delete " + reference.CreateRelativePath(this.RootReference));
                return Task.FromResult(0);
            }

            protected override Task RenameCoreAsync(FileSystemReference oldReference, FileSystemReference newReference)
            {
                // A rename logs both the old and the new relative path.
                this.Calls.Add("rename " + oldReference.CreateRelativePath(this.RootReference) + " " + newReference.CreateRelativePath(this.RootReference));
                return Task.FromResult(0);
            }

            protected override Task CreateDirectoryCoreAsync(FileSystemReference reference)
            {
                this.Calls.Add("mkdir " + reference.CreateRelativePath(this.RootReference));
                return Task.FromResult(0);
            }

            protected override Task CopyCoreAsync(FileSystemReference source, FileSystemReference destination)
            {
                // Only the source of a copy is logged.
                this.Calls.Add("copy " + source.CreateRelativePath(this.RootReference));
                return Task.FromResult(0);
            }
        }

        private static FileSystemReference File(string relativePath)
        {
            return FileSystemReference.Create(Path.Combine(Root, relativePath));
        }

        private static DeviceStorage CreateStorage(DevicePlatform platform, string configuration)
        {
            // Debug and Release are the configurations known to the context, which is what makes
            // names such as app.release.js count as targeted.
            var metadata = new ProjectMetadataTests.Metadata("Debug", "Release");
            var context = new LiveSyncContext(new ApplicationProjectInfo(), metadata, FileSystemReference.CreateDirectory(Root));
            return new DeviceStorage(context, configuration, platform);
        }

        /// <summary>
        /// Runs the storage calls and waits until the device has seen the outermost batch end.
        /// </summary>
        private static async Task RunBatchAsync(DeviceStorage storage, Action calls)
        {
            // TrySetResult is used below, so a second completion event does nothing instead of
            // throwing.
            var completed = new TaskCompletionSource<bool>();
            // The handler is attached before the calls run, so a completion raised during calls()
            // is not missed.
            storage.BatchOperationCompleted += (sender, e) => completed.TrySetResult(true);
            calls();
            // If the ten-second delay wins the race, Assert.Same fails rather than leaving the
            // test hanging.
            Assert.Same(completed.Task, await Task.WhenAny(completed.Task, Task.Delay(10000)));
        }

        [Fact]
        public async Task LiveSyncFilterKeepsProjectFilesAndIgnoredPathsOffTheDevice()
        {
            var files = new ProjectFiles()
                .Add(".abignore", "# build output\nscripts/*.map\n")
                .Add(".debug.abignore", "!scripts/keep.map\n");
            // The catalog holds only the factory. The file provider it imports is supplied as a
            // fixed value, so it reads the in-memory files.
            var container = new CompositionContainer(new TypeCatalog(typeof(LiveSyncFilesFilterFactory)));
            container.ComposeExportedValue<IFileContentsProvider>(files);

            var filter = await container.GetExportedValue<ILiveSyncFilesFilterFactory>().Create(FileSystemReference.CreateDirectory(Root));

            Assert.True(filter.IsMatch(File("index.html")));
            Assert.True(filter.IsMatch(File(Path.Combine("scripts", "app.js"))));
            Assert.True(filter.IsMatch(File(Path.Combine("scripts", "keep.map"))));
            Assert.False(filter.IsMatch(File(Path.Combine("scripts", "app.map"))));
            Assert.False(filter.IsMatch(File(".abproject")));
            Assert.False(filter.IsMatch(File(".debug.abignore")));
        }

        [Fact]
        public void AWindowsPhoneLiveSyncLinkGivesBackItsServiceAddress()
        {
            // The service address built into the link must come back unchanged from GetServiceUrl.
            var link = LiveSyncHelper.GetLiveSyncUrl(DevicePlatform.WP8, ProjectFramework.Cordova, "https://platform.example.com", "token", "app", "Debug");

            Assert.Equal("https://platform.example.com", LiveSyncHelper.GetServiceUrl(link));
        }

        [Fact]
        public void StorageTakesOnlyFilesUnderTheRootThatTargetItsPlatformAndConfiguration()
        {
            // For Android Debug, the expectations accept plain, .android and .debug names and
            // reject .ios and .release names. A directory named scripts.ios is still accepted, and
            // a file outside Root is rejected.
            var storage = CreateStorage(DevicePlatform.Android, "Debug");

            Assert.True(storage.CanProcess(File("index.html")));
            Assert.True(storage.CanProcess(File("index.android.js")));
            Assert.True(storage.CanProcess(File("app.debug.js")));
            Assert.True(storage.CanProcess(FileSystemReference.CreateDirectory(Path.Combine(Root, "scripts.ios"))));
            Assert.False(storage.CanProcess(File("index.ios.js")));
            Assert.False(storage.CanProcess(File("app.release.js")));
            Assert.False(storage.CanProcess(FileSystemReference.Create(Path.Combine(Path.GetTempPath(), "Other", "index.html"))));
        }

        [Fact]
        public async Task ASaveReachesTheDeviceUnderItsUntargetedNameInsideABatch()
        {
            var storage = CreateStorage(DevicePlatform.iOS, "Debug");
            var completed = new List<string>();
            var dequeued = new TaskCompletionSource<bool>();
            storage.RemoteStorageOperationCompleted += (sender, e) =>
            {
                // Operation types are logged in the order they are reported.
                completed.Add(e.Operation.Type.ToString());
                if (completed.Last() == "DequeueBatch")
                {
                    dequeued.TrySetResult(true);
                }
            };

            // A bare Save with no explicit batch. The expectations below show it still runs inside
            // a batch of its own.
            await RunBatchAsync(storage, () => storage.Save(File("index.debug.ios.js"), new MemoryFileContents("x")));
            // The batch's own completion may be raised before its dequeue operation is reported.
            Assert.Same(dequeued.Task, await Task.WhenAny(dequeued.Task, Task.Delay(10000)));

            // index.debug.ios.js is stored as index.js, with both the configuration and the
            // platform marker removed. The batch ends with projectDeployed false.
            Assert.Equal(new[] { "save index.js", "complete False" }, storage.Calls);
            Assert.Equal(new[] { "EnqueueBatch", "Save", "DequeueBatch" }, completed);
        }

        [Fact]
        public async Task NestedBatchesCompleteOnceAndAFailedSaveIsReportedWithoutStoppingTheRest()
        {
            var storage = CreateStorage(DevicePlatform.Android, "Debug");
            // Only bad.js fails, with an IOException. Every other save succeeds.
            storage.OnSave = reference => reference.FileName == "bad.js" ? Task.FromException(new IOException("device full")) : Task.FromResult(0);
            var failures = new List<string>();
            storage.RemoteStorageOperationFailed += (sender, e) => failures.Add(e.Operation.Source.FileName + ": " + e.Exception.Message);

            await RunBatchAsync(storage, () =>
            {
                // This explicit batch nests inside whatever the storage opens, yet a single
                // "complete True" is expected, carrying the flag passed to EndBatchOperation.
                storage.BeginBatchOperation();
                storage.Save(File("bad.js"), new MemoryFileContents("x"));
                storage.Rename(File("a.android.js"), File("a.js"));
                storage.Delete(File("old.js"));
                storage.EndBatchOperation(true);
            });

            // The delete still runs after the failed save. The expected log has no entry for the
            // rename.
            Assert.Equal(new[] { "save bad.js", "delete old.js", "complete True" }, storage.Calls);
            // The failure is reported once, as the file name and the exception message.
            Assert.Equal(new[] { "bad.js: device full" }, failures);
        }
    }
}
