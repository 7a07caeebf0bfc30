using System;
using System.Threading.Tasks;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using Mono.Security.Protocol.Tls;
using System.Security.Cryptography;


namespace iMobileDeviceSharp.Transport
{
    /// <summary>
    /// Wraps a connection and switches between plain and TLS traffic. Until EnableSsl is called,
    /// every call passes straight to the inner connection.
    /// </summary>
    public sealed class SslConnection : IStreamConnection
    {
        private readonly IStreamConnection innerConnection;
        private SslClientStream sslStream;

        public event EventHandler Closed;

        /// <summary>
        /// Also false once the TLS stream can no longer write. Traffic then falls back to the inner
        /// connection.
        /// </summary>
        public bool IsUsingSsl {
            get { return sslStream != null && sslStream.CanWrite; }
        }

        public bool IsConnected { get { return innerConnection.IsConnected; } }

        public SslConnection(IStreamConnection streamConnection)
        {
            innerConnection = streamConnection;
            // Closing the inner connection also raises this connection's Closed.
            innerConnection.Closed += OnInnerConnectionClosed;
        }

        public void EnableSsl(X509CertificateCollection certificateCollection)
        {
            // TLS runs over the inner connection's own stream. The first certificate in the
            // collection is presented as the client certificate.
            sslStream = new SslClientStream(innerConnection.GetStream(), "iPhone Device", true, SecurityProtocolType.Tls, certificateCollection) {
                ClientCertSelectionDelegate = SelectClientCertificate,
                PrivateKeyCertSelectionDelegate = SelectPrivateKey,
                ServerCertValidationDelegate = IsRemoteCertificateValid,
            };
        }

        /// <summary>
        /// Only valid after EnableSsl. Afterwards traffic goes unencrypted over the inner
        /// connection.
        /// </summary>
        public void DisableSsl()
        {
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

        /// <summary>
        /// The TLS stream is disposed first, then the inner connection, whose Closed event raises
        /// this one's.
        /// </summary>
        public void Dispose() {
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
            var handler = Closed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Always offers the first certificate passed to EnableSsl and ignores what the server asks
        /// for. An empty collection throws here.
        /// </summary>
        private static X509Certificate SelectClientCertificate(X509CertificateCollection clientCertificates, X509Certificate serverCertificate, string targetHost, X509CertificateCollection serverRequestedCertificates)
        {
            return clientCertificates[0];
        }

        private static AsymmetricAlgorithm SelectPrivateKey(X509Certificate certificate, string targetHost)
        {
            // The certificate must be an X509Certificate2; any other type gives a
            // NullReferenceException.
            return (certificate as X509Certificate2).PrivateKey;
        }

        private static bool IsRemoteCertificateValid(X509Certificate certificate, int[] certificateErrors)
        {
            return true;
        }
    }
}
