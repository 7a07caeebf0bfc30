/*
 * Layers a plist connection over an SSL-capable stream so that one lockdown conversation can
 * switch into SSL partway through and back out. CreateAndStartSessionAsync connects to the port
 * and starts a session, and pairs first if the device rejects the host id. After that,
 * GetValueAsync and StartServiceAsync run inside the session, and StopCurrentSessionAsync ends it.
 * Every outgoing dictionary passes through WithLabel. Most requests are checked by ThrowIfError
 * inside RequestAsync, but StartSession and Pair inspect their expected errors first. The
 * sessionId field is the state shared between starting and stopping a session.
 */
using System;
using System.Threading.Tasks;
using CE.iPhone.PList;
using iMobileDeviceSharp.Discovery;
using iMobileDeviceSharp.Transport;

namespace iMobileDeviceSharp.Lockdown
{
    /// <summary>
    /// Speaks the lockdown protocol (length-prefixed XML plists on device port 62078): reads device values,
    /// pairs, starts an SSL session and starts services. Requests on one client must not overlap.
    /// </summary>
    public sealed class LockdownClient : IDisposable
    {
        public const ushort LockdownPort = 62078;

        private const string Label = "Ice";

        /// <summary>
        /// Kept as a separate field so the session methods can turn SSL on and off beneath the
        /// unchanged plist framing.
        /// </summary>
        private readonly SslConnection sslConnection;
        private readonly PListConnection connection;
        /// <summary>
        /// Set by StartSessionAsync and cleared by StopCurrentSessionAsync; null means there is no
        /// session to stop.
        /// </summary>
        private string sessionId;

        public event EventHandler ConnectionClosed;

        public LockdownClient(IStreamConnection connection)
        {
            this.sslConnection = new SslConnection(connection);
            this.connection = new PListConnection(this.sslConnection, PListFormat.Xml);
            // Re-raises the plist connection's Closed event as ConnectionClosed, with this client
            // as the sender.
            this.connection.Closed += (sender, e) => this.ConnectionClosed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Connects to lockdown on the device and starts a session with the pair record, pairing first when the
        /// device does not know the host id.
        /// </summary>
        public static async Task<LockdownClient> CreateAndStartSessionAsync(IDevice device, PairRecord pairRecord)
        {
            var stream = await device.ConnectAsync(LockdownPort).ConfigureAwait(false);
            var client = new LockdownClient(stream);
            try
            {
                await client.StartSessionAsync(pairRecord).ConfigureAwait(false);
                return client;
            }
            catch
            {
                // Disposes on any failure, including DeviceLockedException, so the device stream
                // does not stay open, then rethrows the original exception.
                client.Dispose();
                throw;
            }
        }

        public async Task<T> GetValueAsync<T>(string key)
        {
            var response = await this.RequestAsync(new PListDict { { "Request", "GetValue" }, { "Key", key } }).ConfigureAwait(false);
            return response.GetValue<T>("Value");
        }

        public async Task StartSessionAsync(PairRecord pairRecord)
        {
            var request = new PListDict { { "Request", "StartSession" }, { "HostID", pairRecord.HostId } };
            var response = await this.connection.SendAndReceiveAsync(WithLabel(request)).ConfigureAwait(false);
            // Sent directly instead of through RequestAsync because InvalidHostID is an expected
            // reply from a device that does not know this host. In that case it pairs and retries
            // once, and a second error throws below.
            if (response.GetValue<string>("Error") == "InvalidHostID")
            {
                await this.PairAsync(pairRecord).ConfigureAwait(false);
                request = new PListDict { { "Request", "StartSession" }, { "HostID", pairRecord.HostId } };
                response = await this.connection.SendAndReceiveAsync(WithLabel(request)).ConfigureAwait(false);
            }
            ThrowIfError("StartSession", response);

            this.sessionId = response.GetValue<string>("SessionID");
            // From here on the traffic runs over SSL, presenting the host certificate and key as
            // the client certificate alongside the root certificate.
            if (response.GetValue<bool>("EnableSessionSSL"))
            {
                this.sslConnection.EnableSsl(pairRecord.GetHostCertificates(), pairRecord.RootCertificate);
            }
        }

        public async Task<ushort> StartServiceAsync(string serviceName)
        {
            var response = await this.RequestAsync(new PListDict { { "Request", "StartService" }, { "Service", serviceName } }).ConfigureAwait(false);
            // The port arrives as a plist integer, read as long and narrowed to ushort.
            return (ushort)response.GetValue<long>("Port");
        }

        /// <summary>
        /// Ends the session started by StartSessionAsync, if any, and leaves SSL.
        /// </summary>
        public async Task StopCurrentSessionAsync()
        {
            // With no session active, nothing is sent, so a repeated call does no harm.
            if (this.sessionId == null)
            {
                return;
            }

            // StopSession is still sent under SSL, and SSL is turned off only after the reply
            // arrives.
            await this.RequestAsync(new PListDict { { "Request", "StopSession" }, { "SessionID", this.sessionId } }).ConfigureAwait(false);
            this.sessionId = null;
            if (this.sslConnection.IsUsingSsl)
            {
                this.sslConnection.DisableSsl();
            }
        }

        public void Dispose()
        {
            // Only disposes the connection; any running session is not stopped first.
            this.connection.Dispose();
        }

        private async Task PairAsync(PairRecord pairRecord)
        {
            var request = new PListDict { { "Request", "Pair" }, { "PairRecord", pairRecord.ToPList() } };
            var response = await this.connection.SendAndReceiveAsync(WithLabel(request)).ConfigureAwait(false);
            // Checked before the generic error path so callers can tell a locked device apart from
            // other pairing failures.
            if (response.GetValue<string>("Error") == "PasswordProtected")
            {
                throw new DeviceLockedException();
            }
            ThrowIfError("Pair", response);
        }

        private async Task<PListDict> RequestAsync(PListDict request)
        {
            var response = await this.connection.SendAndReceiveAsync(WithLabel(request)).ConfigureAwait(false);
            ThrowIfError(request.GetValue<string>("Request"), response);
            return response;
        }

        private static PListDict WithLabel(PListDict request)
        {
            // Changes the dictionary passed in and replaces any Label it already holds.
            request["Label"] = new PListString(Label);
            return request;
        }

        private static void ThrowIfError(string request, PListDict response)
        {
            if (response == null)
            {
                throw new InvalidOperationException("Lockdown closed the connection during " + request + ".");
            }
            // Any Error string becomes an exception, for example "Lockdown request StartSession
            // failed: InvalidHostID" when the retry after pairing is still rejected.
            var error = response.GetValue<string>("Error");
            if (error != null)
            {
                throw new InvalidOperationException("Lockdown request " + request + " failed: " + error);
            }
        }
    }
}
