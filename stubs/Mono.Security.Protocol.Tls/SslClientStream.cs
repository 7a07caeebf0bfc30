// Stand-in for Mono.Security.Protocol.Tls.SslClientStream: a client TLS stream over another stream, with the
// certificate callbacks the code sets; the handshake and encryption are done by System.Net.Security.SslStream.
using System;
using System.IO;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Mono.Security.Protocol.Tls
{
    public enum SecurityProtocolType
    {
        Default = -1073741824,
        Ssl2 = 12,
        Ssl3 = 48,
        Tls = 192
    }

    public delegate X509Certificate CertificateSelectionCallback(X509CertificateCollection clientCertificates, X509Certificate serverCertificate, string targetHost, X509CertificateCollection serverRequestedCertificates);

    public delegate AsymmetricAlgorithm PrivateKeySelectionCallback(X509Certificate certificate, string targetHost);

    public delegate bool CertificateValidationCallback(X509Certificate certificate, int[] certificateErrors);

    /// <summary>
    /// The handshake runs on the first read or write, so the callbacks may be set after construction.
    /// </summary>
    public class SslClientStream : Stream
    {
        private readonly Stream innerStream;
        private readonly SslStream sslStream;
        private readonly string targetHost;
        private readonly SecurityProtocolType securityProtocol;
        private readonly X509CertificateCollection clientCertificates;
        private readonly object handshakeLock = new object();
        private bool authenticated;

        public SslClientStream(Stream stream, string targetHost, bool ownsStream, SecurityProtocolType securityProtocolType, X509CertificateCollection clientCertificates)
        {
            this.innerStream = stream;
            this.targetHost = targetHost;
            this.securityProtocol = securityProtocolType;
            this.clientCertificates = clientCertificates ?? new X509CertificateCollection();
            this.sslStream = new SslStream(stream, !ownsStream, this.ValidateServerCertificate, this.SelectLocalCertificate);
        }

        public CertificateSelectionCallback ClientCertSelectionDelegate { get; set; }

        public PrivateKeySelectionCallback PrivateKeyCertSelectionDelegate { get; set; }

        public CertificateValidationCallback ServerCertValidationDelegate { get; set; }

        /// <summary>
        /// As in Mono.Security, the inner stream's, so they hold before the handshake too.
        /// </summary>
        public override bool CanRead => this.innerStream.CanRead;

        public override bool CanSeek => false;

        public override bool CanWrite => this.innerStream.CanWrite;

        public override long Length => throw new NotSupportedException();

        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            this.EnsureAuthenticated();
            return this.sslStream.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            this.EnsureAuthenticated();
            this.sslStream.Write(buffer, offset, count);
        }

        public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            this.EnsureAuthenticated();
            return this.sslStream.BeginRead(buffer, offset, count, callback, state);
        }

        public override int EndRead(IAsyncResult asyncResult)
        {
            return this.sslStream.EndRead(asyncResult);
        }

        public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
        {
            this.EnsureAuthenticated();
            return this.sslStream.BeginWrite(buffer, offset, count, callback, state);
        }

        public override void EndWrite(IAsyncResult asyncResult)
        {
            this.sslStream.EndWrite(asyncResult);
        }

        public override void Flush()
        {
            this.sslStream.Flush();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.sslStream.Dispose();
            }
            base.Dispose(disposing);
        }

        private void EnsureAuthenticated()
        {
            lock (this.handshakeLock)
            {
                if (!this.authenticated)
                {
                    // Only Tls is mapped to a set of protocols, and it also allows TLS 1.1 and
                    // 1.2. Ssl2, Ssl3 and Default all give SslProtocols.None, which leaves the
                    // choice to the system. Mono.Security itself negotiates only the protocols
                    // that the value names.
                    var protocols = this.securityProtocol == SecurityProtocolType.Tls
                        ? SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12
                        : SslProtocols.None;
                    this.sslStream.AuthenticateAsClient(this.targetHost, this.clientCertificates, protocols, false);
                    this.authenticated = true;
                }
            }
        }

        private bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            var validate = this.ServerCertValidationDelegate;
            if (validate == null)
            {
                return errors == SslPolicyErrors.None;
            }
            // The callback gets the SslPolicyErrors flags cast to one int, or an empty array when
            // there are none. These are not the certificate error codes that Mono.Security puts in
            // the array.
            return validate(certificate, errors == SslPolicyErrors.None ? new int[0] : new[] { (int)errors });
        }

        private X509Certificate SelectLocalCertificate(object sender, string host, X509CertificateCollection localCertificates, X509Certificate remoteCertificate, string[] acceptableIssuers)
        {
            var select = this.ClientCertSelectionDelegate;
            // The server-requested certificates are always an empty collection here, whereas
            // Mono.Security passes the certificates the server asked for.
            var certificate = select != null
                ? select(localCertificates, remoteCertificate, host, new X509CertificateCollection())
                : (localCertificates.Count > 0 ? localCertificates[0] : null);

            // SslStream needs the key on the certificate itself; it is joined from the private key callback.
            var withKey = certificate as X509Certificate2;
            var selectKey = this.PrivateKeyCertSelectionDelegate;
            if (certificate != null && (withKey == null || !withKey.HasPrivateKey) && selectKey != null)
            {
                // A key from the callback is joined to the certificate only when it is an RSA key.
                // Any other key type is dropped, so the certificate is returned without a key.
                var rsa = selectKey(certificate, host) as RSA;
                if (rsa != null)
                {
                    return new X509Certificate2(certificate).CopyWithPrivateKey(rsa);
                }
            }
            return certificate;
        }
    }
}
