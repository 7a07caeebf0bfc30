/*
 * Runs version-control work on a local folder through a provider that an injected factory picks
 * for the path, and makes the provider calls on thread-pool tasks. Looking up the remote yields
 * null when no provider exists, while cloning throws. Each clone gets its own client callback from
 * the callback factory, shows progress on it and then keeps or drops credentials depending on
 * whether the clone succeeded.
 */
namespace Telerik.BlackDragon.Client.Modules.VersionControl.Services
{
    using System;
    using System.ComponentModel.Composition;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.Modules.VersionControl.Properties;
    using Telerik.BlackDragon.Common.Data.ClientCallback;
    using Telerik.BlackDragon.Common.VersionControl.Providers;

    [Export(typeof(ILocalVersionControlService))]
    internal class LocalVersionControlService : ILocalVersionControlService
    {
        [Import]
        public IVersionControlProviderFactory VersionControlProviderFactory { get; set; }

        [Import]
        public ExportFactory<ClientCallback> CallbackFactory { get; set; }

        public Task<string> GetRemoteAsync(string filePath)
        {
            IVersionControlProvider versionControlProvider;
            if (this.TryGetProvider(filePath, out versionControlProvider))
            {
                return Task.Run(() => versionControlProvider.GetRemote());
            }

            // A path with no provider has no remote, so the result is a completed task holding
            // null rather than a faulted one.
            return Task.FromResult<string>(null);
        }

        public async Task CloneAsync(string filePath, string remoteUrl)
        {
            using (var callbackExport = this.CallbackFactory.CreateExport())
            {
                var clientCallback = callbackExport.Value;
                clientCallback.BeginProgress(Resources.CloneProgress);

                try
                {
                    await this.CloneCoreAsync(filePath, remoteUrl, clientCallback).OnDefaultScheduler();
                    clientCallback.ConfirmCredentials();
                }
                catch
                {
                    // Any failure, including a path with no provider, discards credentials and is
                    // rethrown unchanged. Credentials are confirmed only after the awaited clone
                    // succeeds.
                    clientCallback.DiscardCredentials();
                    throw;
                }
            }
        }

        private Task CloneCoreAsync(
            string filePath,
            string remoteUrl,
            Common.Data.ClientCallback.IClientCallback clientCallback)
        {
            var versionControlProvider = this.GetProvider(filePath);
            return Task.Run(() => versionControlProvider.Clone(remoteUrl, clientCallback));
        }

        private IVersionControlProvider GetProvider(string filePath)
        {
            IVersionControlProvider provider;
            if (this.TryGetProvider(filePath, out provider))
            {
                return provider;
            }

            // Here a missing provider is an error. It is thrown synchronously inside
            // CloneCoreAsync, which is still within CloneAsync's try block, so credentials are
            // discarded.
            throw new InvalidOperationException(Resources.ProviderNotFound);
        }

        private bool TryGetProvider(string filePath, out IVersionControlProvider versionControlProvider)
        {
            versionControlProvider = this.VersionControlProviderFactory.GetProvider(filePath);
            return versionControlProvider != null;
        }
    }
}
