using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using CE.iPhone.PList;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using BcCertificate = Org.BouncyCastle.X509.X509Certificate;

namespace iMobileDeviceSharp.Lockdown
{
    /// <summary>
    /// The host identity a device is paired with: a root certificate and key, the host certificate and id, and
    /// the certificate the root issued for the device's public key.
    /// </summary>
    public class PairRecord
    {
        public BcCertificate RootCertificate { get; set; }

        public AsymmetricKeyParameter RootPrivateKey { get; set; }

        public BcCertificate HostCertificate { get; set; }

        public string HostId { get; set; }

        public BcCertificate DeviceCertificate { get; set; }

        /// <summary>
        /// A new root key and self-signed root certificate, used as the host certificate too, and a new host id.
        /// </summary>
        public static PairRecord GenerateNew()
        {
            var rootKey = X509Helper.GenerateKeyPair();
            var rootCertificate = X509Helper.GenerateRootCertificate(rootKey);
            return new PairRecord
            {
                RootCertificate = rootCertificate,
                RootPrivateKey = rootKey.Private,
                HostCertificate = rootCertificate,
                HostId = Guid.NewGuid().ToString("D").ToUpperInvariant()
            };
        }

        /// <summary>
        /// Issues the device certificate for the device's public key, signed by the root key.
        /// </summary>
        public void PopulateDeviceCertificate(AsymmetricKeyParameter devicePublicKey)
        {
            // Digital signature and key encipherment.
            this.DeviceCertificate = X509Helper.GenerateCertificate(devicePublicKey, this.RootPrivateKey, "Device", 0xA0);
        }

        /// <summary>
        /// The dictionary lockdown expects in a Pair request, certificates as PEM data.
        /// </summary>
        internal PListDict ToPList()
        {
            return new PListDict
            {
                { "DeviceCertificate", new PListData(ToPem(this.DeviceCertificate)) },
                { "HostCertificate", new PListData(ToPem(this.HostCertificate)) },
                { "HostID", new PListString(this.HostId) },
                { "RootCertificate", new PListData(ToPem(this.RootCertificate)) }
            };
        }

        /// <summary>
        /// The host certificate with the root private key, as the client certificate of the session's SSL.
        /// </summary>
        internal X509CertificateCollection GetHostCertificates()
        {
            var certificate = new X509Certificate2(this.HostCertificate.GetEncoded());
            var key = DotNetUtilities.ToRSA((RsaPrivateCrtKeyParameters)this.RootPrivateKey);
            return new X509CertificateCollection { certificate.CopyWithPrivateKey(key) };
        }

        private static byte[] ToPem(object value)
        {
            using (var writer = new StringWriter())
            {
                var pem = new PemWriter(writer);
                pem.WriteObject(value);
                pem.Writer.Flush();
                return Encoding.ASCII.GetBytes(writer.ToString());
            }
        }
    }
}
