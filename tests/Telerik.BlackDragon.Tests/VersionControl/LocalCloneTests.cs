/*
 * Composes the real local version control service and provider factory with MEF, filling every
 * other import with Answers fakes, then clones a repository made by the git program. The
 * authentication fake reads the signedIn field each time it is called, so a test can clear it
 * before resolving the service to have no user. The last test runs the clone dialog's command and
 * waits for the message it shows.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.CloudProjects.ViewModels;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Modules.VersionControl.Services;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Services;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.VersionControl
{
    /// <summary>
    /// Cloning a cloud app's repository into a local folder, as the clone dialog asks the local version control
    /// service to, over the git program.
    /// </summary>
    public class LocalCloneTests : IDisposable
    {
        /// <summary>
        /// A new folder for each test instance; Dispose deletes it after the container.
        /// </summary>
        private readonly GitFolder folder = new GitFolder();
        private readonly CompositionContainer container;
        private bool signedIn = true;

        public LocalCloneTests()
        {
            // Both service types are looked up by name in the service interface's assembly; the
            // true argument makes a missing type throw at once instead of putting a null into the
            // catalog.
            var module = typeof(ILocalVersionControlService).Assembly;
            this.container = new CompositionContainer(new TypeCatalog(
                module.GetType("Telerik.BlackDragon.Client.Modules.VersionControl.Services.LocalVersionControlService", true),
                module.GetType("Telerik.BlackDragon.Client.Modules.VersionControl.Services.VersionControlProviderFactory", true),
                typeof(ClientCallback)));
            // The user fake answers by member name: authenticated is true, the user name is
            // "Tester", and any other member gets the e-mail string.
            var user = Answers<IUser>.With(call => call.MethodName == "get_IsAuthenticated" ? true : call.MethodName == "get_UserName" ? "Tester" : "tester@example.test");
            // Reads signedIn when called, not now, so a test that clears it before resolving the
            // service gets a null user.
            this.container.ComposeExportedValue(Answers<IAuthenticationService>.With(call => this.signedIn ? user : null));
            this.container.ComposeExportedValue(Answers<ICredentialStoreService>.Nothing());
            this.container.ComposeExportedValue(Answers<IMessageDisplayService>.Nothing());
            this.container.ComposeExportedValue(Answers<IProgressDialogService>.Nothing());
            // The progress monitor returns this descriptor for every call; the descriptor returns
            // a fresh do-nothing descriptor from BeginSubtask and null elsewhere, so nested
            // subtasks can be begun without a dialog.
            var task = Answers<IInteractiveTaskDescriptor>.With(call => call.MethodName == "BeginSubtask" ? Answers<IInteractiveTaskDescriptor>.Nothing() : null);
            this.container.ComposeExportedValue(Answers<IProgressMonitor>.With(call => task));
        }

        public void Dispose()
        {
            // Disposes the container, and with it the parts it made, before deleting the folder.
            this.container.Dispose();
            this.folder.Dispose();
        }

        [Fact]
        public async Task TheAppsRepositoryIsClonedIntoTheProjectFolderAndItsRemoteRead()
        {
            var remote = this.folder.Repository("remote", "index.html", "<html></html>");
            var local = Path.Combine(this.folder.Root, "Shop");
            Directory.CreateDirectory(local);
            var service = this.container.GetExportedValue<ILocalVersionControlService>();

            // Shop exists and is empty before cloning; the file content and the remote read back
            // show the clone went into that folder.
            await service.CloneAsync(local, remote);

            Assert.Equal("<html></html>", File.ReadAllText(Path.Combine(local, "index.html")));
            Assert.Equal(remote, await service.GetRemoteAsync(local));
        }

        [Fact]
        public async Task SignedOutThereIsNoProviderToCloneWith()
        {
            // Cleared before the service is resolved, so no user is signed in and the clone is
            // expected to throw InvalidOperationException.
            this.signedIn = false;
            var service = this.container.GetExportedValue<ILocalVersionControlService>();

            await Assert.ThrowsAsync<InvalidOperationException>(() => service.CloneAsync(Path.Combine(this.folder.Root, "Shop"), Path.Combine(this.folder.Root, "remote")));
        }

        [Fact]
        public async Task TheCloneDialogShowsWhyACloneFailed()
        {
            this.signedIn = false;
            string shown = null;
            // The dialog gets a plain SynchronizationContext, and its message service stores the
            // text of the MessageBoxData it is asked to show.
            var dialog = new CloudAppCloneLocalViewModel
            {
                SynchronizationContext = new SynchronizationContext(),
                Logger = Answers<ILogger>.Nothing(),
                MessageDisplayService = Answers<IMessageDisplayService>.With(call => { shown = ((MessageBoxData)call.GetArg(0)).Message; return null; }),
                VersionControlService = this.container.GetExportedValue<ILocalVersionControlService>(),
                FilePath = Path.Combine(this.folder.Root, "Shop"),
                RemoteUrl = "https://example.test/shop.git",
                ShouldClone = true,
            };
            // The same failing clone is run directly first to learn the exception message the
            // dialog should quote.
            var failure = await Record.ExceptionAsync(() => dialog.VersionControlService.CloneAsync(dialog.FilePath, dialog.RemoteUrl));

            dialog.CloneCommand.Execute(null);
            // Polls until a message is shown or 100 waits of 50 ms, about five seconds, have
            // passed.
            for (int wait = 0; shown == null && wait < 100; wait++)
            {
                await Task.Delay(50);
            }

            // The shown message must end with the failure's text after "More details: " and a
            // closing full stop.
            Assert.EndsWith("More details: " + failure.Message + ".", shown);
        }
    }
}
