/*
 * Sends installation_proxy commands as XML plists and reads the replies, with every reply passing
 * one shared error check. Install and uninstall share a loop that sends the request once and then
 * keeps reading responses, reporting progress, until the status is Complete. Lookup is a single
 * request and reply. A null reply or one with an Error key becomes an InvalidOperationException.
 * Dispose disposes the plist connection the constructor built around the stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CE.iPhone.PList;
using iMobileDeviceSharp.Transport;

namespace iMobileDeviceSharp.InstallationProxy
{
    /// <summary>
    /// Installs, uninstalls and lists applications through the installation_proxy service (XML plists).
    /// </summary>
    public sealed class InstallationProxyClient : IDisposable
    {
        public const string ServiceName = "com.apple.mobile.installation_proxy";

        private readonly PListConnection connection;

        public InstallationProxyClient(IStreamConnection connection)
        {
            // The client owns this wrapper, and Dispose releases it.
            this.connection = new PListConnection(connection, PListFormat.Xml);
        }

        /// <summary>
        /// Installs the package uploaded to packagePath, reporting PercentComplete until the status is Complete.
        /// </summary>
        public Task InstallApplicationAsync(string packagePath, PListDict clientOptions, Action<int> progress)
        {
            var request = new PListDict
            {
                { "Command", "Install" },
                { "PackagePath", packagePath },
                { "ClientOptions", clientOptions ?? new PListDict() }
            };
            return this.RunUntilCompleteAsync(request, progress);
        }

        public Task UninstallAsync(string applicationIdentifier)
        {
            var request = new PListDict
            {
                { "Command", "Uninstall" },
                { "ApplicationIdentifier", applicationIdentifier },
                { "ClientOptions", new PListDict() }
            };
            // With no progress callback, PercentComplete replies are read and skipped until
            // Complete arrives.
            return this.RunUntilCompleteAsync(request, null);
        }

        /// <summary>
        /// The user applications' Info dictionaries.
        /// </summary>
        public async Task<IEnumerable<PListDict>> LookupApplicationsAsync()
        {
            var request = new PListDict
            {
                { "Command", "Lookup" },
                { "ClientOptions", new PListDict { { "ApplicationType", "User" } } }
            };
            var response = await this.connection.SendAndReceiveAsync(request).ConfigureAwait(false);
            ThrowIfError(response);
            // A missing LookupResult, or one that is not a dictionary, yields an empty sequence
            // instead of null. Otherwise the keys are dropped, values that are not dictionaries
            // are skipped, and ToList materializes the rest.
            var result = response.ContainsKey("LookupResult") ? response["LookupResult"] as PListDict : null;
            return result == null ? Enumerable.Empty<PListDict>() : result.Values.OfType<PListDict>().ToList();
        }

        public void Dispose()
        {
            this.connection.Dispose();
        }

        private async Task RunUntilCompleteAsync(PListDict request, Action<int> progress)
        {
            await this.connection.SendAsync(request).ConfigureAwait(false);
            // The only return is at Complete; otherwise the loop ends when ThrowIfError or the
            // receive throws.
            while (true)
            {
                var response = await this.connection.ReceiveAsync().ConfigureAwait(false);
                ThrowIfError(response);
                if (response.ContainsKey("PercentComplete") && progress != null)
                {
                    // PercentComplete is read as a long and narrowed to int, so 40 reports 40.
                    progress((int)response.GetValue<long>("PercentComplete"));
                }
                if (response.GetValue<string>("Status") == "Complete")
                {
                    return;
                }
            }
        }

        private static void ThrowIfError(PListDict response)
        {
            // A null reply is taken to mean the service closed the connection.
            if (response == null)
            {
                throw new InvalidOperationException("The installation proxy closed the connection.");
            }
            var error = response.GetValue<string>("Error");
            if (error != null)
            {
                // The message joins the Error and ErrorDescription values with a space.
                throw new InvalidOperationException("Installation proxy error: " + error + " " + response.GetValue<string>("ErrorDescription"));
            }
        }
    }
}
