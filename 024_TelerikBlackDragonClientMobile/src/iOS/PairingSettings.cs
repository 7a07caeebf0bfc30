/*
 * Holds the pairing material a host needs to talk to iOS devices: a root certificate and its
 * private key, a host certificate, a host identifier and a map of per-device certificate bytes
 * keyed by string. Certificates are kept as PEM text turned into bytes with the platform default
 * encoding, and the key is kept as DER PKCS#8 bytes, so the data contract serializes only byte
 * arrays and strings. Initialize fills everything from a freshly generated PairRecord, Clear
 * empties it, and IsInitialized reports whether the four core values are present.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Telerik.BlackDragon.Common.Cryptography;
using Telerik.BlackDragon.Common.Settings;
using iMobileDeviceSharp.Lockdown;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    [DataContract(Namespace = "")]
    [SettingExport(SettingScope.Global)]
    public class PairingSettings : ISettingObject
    {
        #region Fields

        /// <summary>
        /// Encoding.Default depends on the platform; PEM text is plain ASCII, which keeps the byte
        /// round trip stable under common default code pages.
        /// </summary>
        private static readonly Encoding encoding = Encoding.Default;

        /// <summary>
        /// EmitDefaultValue false leaves null arrays out of the serialized settings, and Order
        /// fixes the element order 1 to 5 across these fields and the two serialized properties
        /// below.
        /// </summary>
        [DataMember(EmitDefaultValue = false, Order = 1)]
        private byte[] rootCertificateBytes;

        [DataMember(EmitDefaultValue = false, Order = 2)]
        private byte[] rootCertificatePrivateKeyBytes;

        [DataMember(EmitDefaultValue = false, Order = 3)]
        private byte[] hostCertificateBytes;

        #endregion

        #region Properties

        public X509Certificate RootCertificate
        {
            get
            {
                X509Certificate certificate;
                // The bool from TryDecode is discarded, so the getter returns whatever the out
                // parameter holds. Encoding.GetString throws on a null array, so read this only
                // when IsInitialized is true.
                PemHelper.TryDecode(encoding.GetString(this.rootCertificateBytes), out certificate);
                return certificate;
            }
            set
            {
                this.rootCertificateBytes = encoding.GetBytes(PemHelper.Encode(value));
            }
        }

        public AsymmetricKeyParameter RootCertificatePrivateKey
        {
            get
            {
                return PrivateKeyFactory.CreateKey(this.rootCertificatePrivateKeyBytes);
            }
            set
            {
                // Wraps the key in a PKCS#8 PrivateKeyInfo and stores its DER bytes, the form that
                // PrivateKeyFactory.CreateKey parses back in the getter.
                this.rootCertificatePrivateKeyBytes = PrivateKeyInfoFactory.CreatePrivateKeyInfo(value).GetEncoded();
            }
        }

        public X509Certificate HostCertificate
        {
            get
            {
                X509Certificate certificate;
                PemHelper.TryDecode(encoding.GetString(this.hostCertificateBytes), out certificate);
                return certificate;
            }
            set
            {
                this.hostCertificateBytes = encoding.GetBytes(PemHelper.Encode(value));
            }
        }

        [DataMember(EmitDefaultValue = false, Order = 4)]
        public string HostId { get; set; }

        [DataMember(EmitDefaultValue = false, Order = 5)]
        public Dictionary<string, byte[]> UsbDeviceCertificates { get; set; }

        public bool IsInitialized
        {
            get
            {
                // An empty HostId counts as missing, which is how Clear marks the settings
                // uninitialized; UsbDeviceCertificates is not checked.
                return this.rootCertificateBytes != null &&
                       this.rootCertificatePrivateKeyBytes != null &&
                       this.hostCertificateBytes != null &&
                       !string.IsNullOrEmpty(this.HostId);
            }
        }

        #endregion

        #region Construction

        public PairingSettings()
        {
            this.UsbDeviceCertificates = new Dictionary<string, byte[]>();
        }

        #endregion

        #region Methods

        public void Initialize()
        {
            var record = PairRecord.GenerateNew();
            this.RootCertificate = record.RootCertificate;
            this.RootCertificatePrivateKey = record.RootPrivateKey;
            this.HostCertificate = record.HostCertificate;
            this.HostId = record.HostId;
        }

        public void Clear()
        {
            this.rootCertificateBytes = null;
            this.rootCertificatePrivateKeyBytes = null;
            this.hostCertificateBytes = null;
            this.HostId = string.Empty;
            this.UsbDeviceCertificates = new Dictionary<string, byte[]>();
        }

        #endregion
    }
}
