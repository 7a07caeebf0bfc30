/*
 * Drives ServerStorageController through a subclass that registers update and delete operations,
 * against a recording CloudStorage and a Disk where no file exists. Four registrations for two
 * files are made in quick succession, and none may reach the server at once. The test then waits
 * for two calls, and 1.5 seconds more to catch any extra. It expects exactly one Delete for
 * index.html and one Save for style.css. Record counts the calls down on a CountdownEvent, which
 * is what the wait relies on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.CloudProjects.Services;
using Telerik.BlackDragon.Client.IO;
using Telerik.BlackDragon.Client.Mobile.Controllers;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Common.IO;
using Xunit;

namespace Telerik.BlackDragon.Tests.Package
{
    /// <summary>
    /// Project file changes reach the cloud storage in batches: once edits have been quiet for a
    /// second, each changed item gets only its last operation, once.
    /// </summary>
    public class ServerStorageSyncTests
    {
        [Fact]
        public void OnlyTheLastChangeOfEachItemReachesTheServerOnceEditsAreQuiet()
        {
            var server = new CloudStorage();
            // The controller only ever sees the recording server and a disk that holds nothing.
            var controller = new Controller { ServerStorageProxy = server, LocalStorage = new Disk() };
            var page = FileSystemReference.Create(Path.Combine(Path.GetTempPath(), "app", "index.html"));
            var style = FileSystemReference.Create(Path.Combine(Path.GetTempPath(), "app", "style.css"));

            // Two updates and then a delete for the same page, so only the delete should survive.
            controller.Changed(page);
            controller.Changed(page);
            controller.Deleted(page);
            // A single update for the style sheet, which reaches the server as a Save.
            controller.Changed(style);
            // Checked right away: registrations are batched, so nothing has been sent yet.
            Assert.Empty(server.Calls);

            // Waits up to ten seconds for the first two calls to arrive.
            Assert.True(server.TwoCalls.Wait(TimeSpan.FromSeconds(10)));
            // The extra 1.5 seconds let a late third call, such as a repeated save, show up before
            // the list is compared.
            Thread.Sleep(1500);
            Assert.Equal(new[] { "Delete index.html", "Save style.css" }, server.Calls);
        }

        private class Controller : ServerStorageController
        {
            /// <summary>
            /// Passes null as the second argument and the controller's own update method as the
            /// operation.
            /// </summary>
            public void Changed(FileSystemReference item) => this.RegisterOperation(item, null, this.UpdateOnRemoteStorage);

            public void Deleted(FileSystemReference item) => this.RegisterOperation(item, null, this.DeleteOnRemoteStorage);
        }

        private class CloudStorage : IServerStorageProxyService
        {
            /// <summary>
            /// Written under a lock in Record, since the controller may report calls from another
            /// thread.
            /// </summary>
            public readonly List<string> Calls = new List<string>();

            /// <summary>
            /// Counts down the first two calls; the wait in the test ends when both have arrived.
            /// </summary>
            public readonly CountdownEvent TwoCalls = new CountdownEvent(2);

            public Task CreateDirectory(WelmelinProjectNode projectNode, FileSystemReference reference) => this.Record("CreateDirectory", reference);

            public Task Create(WelmelinProjectNode projectNode, FileSystemReference reference, IFileContents contents) => this.Record("Create", reference);

            public Task Save(WelmelinProjectNode projectNode, FileSystemReference reference, IFileContents contents) => this.Record("Save", reference);

            public Task Delete(WelmelinProjectNode projectNode, FileSystemReference reference) => this.Record("Delete", reference);

            private Task Record(string operation, FileSystemReference reference)
            {
                lock (this.Calls)
                {
                    this.Calls.Add(operation + " " + reference.FileName);
                }

                // Signal past zero throws InvalidOperationException, so calls after the second
                // skip it.
                if (!this.TwoCalls.IsSet)
                {
                    this.TwoCalls.Signal();
                }

                return Task.FromResult(0);
            }
        }

        /// <summary>
        /// Reports that no item exists and has no contents; each method that writes throws, so the
        /// test fails if the controller changes local files.
        /// </summary>
        private class Disk : ILocalStorage
        {
            public string ClientRootPath => Path.GetTempPath();

            /// <summary>
            /// The client path is the reference's own path, unchanged.
            /// </summary>
            public string GetClientPath(FileSystemReference reference) => reference.Path;

            public IFileContents GetContents(FileSystemReference reference) => null;

            public bool Exists(FileSystemReference reference) => false;

            public void CreateDirectory(FileSystemReference reference) => throw new NotSupportedException();

            public void Create(FileSystemReference reference, IFileContents contents) => throw new NotSupportedException();

            public void Create(FileSystemReference reference, Stream stream) => throw new NotSupportedException();

            public void Save(FileSystemReference reference, IFileContents contents) => throw new NotSupportedException();

            public void Save(FileSystemReference reference, Stream stream) => throw new NotSupportedException();

            public void Copy(FileSystemReference source, FileSystemReference destination) => throw new NotSupportedException();

            public void Rename(FileSystemReference source, FileSystemReference destination) => throw new NotSupportedException();

            public void Delete(FileSystemReference reference) => throw new NotSupportedException();
        }
    }
}
