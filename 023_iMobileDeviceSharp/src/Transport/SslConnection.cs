/*
 * Wraps another stream connection so traffic can switch between plain and TLS mid-session using
 * Mono's SslClientStream. Until EnableSsl runs, sends, receives and GetStream pass straight to the
 * inner connection. After it, they go through a TLS client stream layered over the inner stream,
 * for as long as that stream can write. DisableSsl drops the TLS layer. The inner connection's
 * Closed event is re-raised with this wrapper as sender, and Dispose releases both layers.
 */
using System;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using Mono.Security.Protocol.Tls;
using System.Security.Cryptography;
using Org.BouncyCastle.Security;
using BcCertificate = Org.BouncyCastle.X509.X509Certificate;


namespace iMobileDeviceSharp.Transport
{
    public sealed class SslConnection : IStreamConnection
    {
        private readonly IStreamConnection innerConnection;
        /// <summary>
        /// Null while plain; set by EnableSsl and cleared by DisableSsl.
        /// </summary>
        private SslClientStream sslStream;
        /// <summary>
        /// Read only by IsRemoteCertificateValid during the handshake.
        /// </summary>
        private BcCertificate issuerCertificate;

        public event EventHandler Closed;

        public bool IsUsingSsl {
            // If the TLS stream reports CanWrite false, every routing check falls back to the
            // inner connection.
            get { return sslStream != null && sslStream.CanWrite; }
        }

        public bool IsConnected { get { return innerConnection.IsConnected; } }

        public SslConnection(IStreamConnection streamConnection)
        {
            innerConnection = streamConnection;
            innerConnection.Closed += OnInnerConnectionClosed;
        }

        /// <summary>
        /// The peer's certificate is accepted only when it is signed by the issuer certificate's key.
        /// </summary>
        public void EnableSsl(X509CertificateCollection certificateCollection, BcCertificate issuerCertificate)
        {
            this.issuerCertificate = issuerCertificate;
            // The TLS stream reads and writes the inner connection's stream, and the handshake
            // runs through the three delegates set here.
            sslStream = new SslClientStream(innerConnection.GetStream(), "iPhone Device", true, SecurityProtocolType.Tls, certificateCollection) {
                ClientCertSelectionDelegate = SelectClientCertificate,
                PrivateKeyCertSelectionDelegate = SelectPrivateKey,
                ServerCertValidationDelegate = IsRemoteCertificateValid,
            };
        }

        public void DisableSsl()
        {
            // Requires a prior EnableSsl, since sslStream is otherwise null.
            sslStream.Dispose();
            sslStream = null;
        }

        public Task SendAsync(byte[] buffer, int offset, int count) {
            if (IsUsingSsl) {
                return SendSslAsync(buffer, offset, count);
            }
            return innerConnection.SendAsync(buffer, offset, count);
        }

        public Task<int> ReceiveAsync(byte[] buffer, int offset, int count) {
            if (IsUsingSsl) {
                return ReceiveSslAsync(buffer, offset, count);
            }
            return innerConnection.ReceiveAsync(buffer, offset, count);
        }

        public Task SendSslAsync(byte[] buffer, int offset, int count)
        {
            // Turns the Begin/End write pair into a Task. Unlike SendAsync, it never checks
            // IsUsingSsl.
            return SocketExtensions.DefaultTaskFactory.FromAsync(
                (callback, state) => sslStream.BeginWrite(buffer, offset, count, callback, state),
                sslStream.EndWrite,
                null);
        }

        public Task<int> ReceiveSslAsync(byte[] buffer, int offset, int count)
        {
            return SocketExtensions.DefaultTaskFactory.FromAsync<int>(
                (callback, state) => sslStream.BeginRead(buffer, offset, count, callback, state),
                sslStream.EndRead,
                null);
        }

        public Stream GetStream()
        {
            if (IsUsingSsl) {
                return sslStream;
            }
            return innerConnection.GetStream();
        }

        public void Dispose() {
            // In plain mode sslStream is null, so only the inner connection is disposed.
            if (sslStream != null) {
                sslStream.Dispose();
            }
            innerConnection.Dispose();
        }

        void OnInnerConnectionClosed(object sender, EventArgs e)
        {
            RaiseClosed();
        }

        private void RaiseClosed()
        {
            // Copying to a local means an unsubscribe between the check and the call cannot null
            // the handler.
            var handler = Closed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private static X509Certificate SelectClientCertificate(X509CertificateCollection clientCertificates, X509Certificate serverCertificate, string targetHost, X509CertificateCollection serverRequestedCertificates)
        {
            // Always offers the first supplied certificate, ignoring the server's requested list.
            // An empty collection throws.
            return clientCertificates[0];
        }

        private static AsymmetricAlgorithm SelectPrivateKey(X509Certificate certificate, string targetHost)
        {
            // If the certificate is not an X509Certificate2, the cast yields null and reading
            // PrivateKey throws.
            return (certificate as X509Certificate2).PrivateKey;
        }

        private bool IsRemoteCertificateValid(X509Certificate certificate, int[] certificateErrors)
        {
            try
            {
                // Verify throws on a signature mismatch. The certificateErrors Mono reports are
                // ignored, so only this signature check decides. Exceptions other than
                // GeneralSecurityException propagate.
                DotNetUtilities.FromX509Certificate(certificate).Verify(issuerCertificate.GetPublicKey());
                return true;
            }
            catch (GeneralSecurityException)
            {
                return false;
            }
        }
    }
}
