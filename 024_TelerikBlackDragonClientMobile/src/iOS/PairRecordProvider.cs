/*
 * Builds pairing records for iOS devices reached over usbmux by combining a stored root
 * certificate and host identifier with a per-device certificate. ProvidePairRecordForDeviceAsync
 * loads the pairing settings. It then reads the device's public key through a lockdown session. It
 * either reuses the certificate stored under the device serial number or generates and stores a
 * new one. The stored certificate map lives inside the cached settings object, so the save writes
 * back the instance that was changed. Devices that are not usbmux devices get no record.
 */
using iMobileDeviceSharp.Discovery;
using iMobileDeviceSharp.Discovery.USB;
using iMobileDeviceSharp.Lockdown;
using iMobileDeviceSharp.Transport;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.X509;
using System;
using System.ComponentModel.Composition;
using System.Text;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Cryptography;
using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    using IDevice = iMobileDeviceSharp.Discovery.IDevice;
    /// <summary>
    /// The shared creation policy gives one instance per container, so every importer sees the same
    /// cached settings field.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    internal class PairRecordProvider
    {
        /// <summary>
        /// Cached settings; null means the next GetPairingSettings call reloads them from the user
        /// settings service.
        /// </summary>
        private PairingSettings pairingSettings;

        [Import]
        internal IUserSettingsService UserSettingsService
        {
            get;
            set;
        }

        /// <summary>
        /// Loads the settings lazily and initializes them once when they come back uninitialized,
        /// so callers always receive an initialized object.
        /// </summary>
        private async Task<PairingSettings> GetPairingSettings()
        {
            if (this.pairingSettings == null)
            {
                this.pairingSettings = await this.UserSettingsService.GetSetting<PairingSettings>();
                if (!this.pairingSettings.IsInitialized)
                {
                    this.pairingSettings.Initialize();
                }
            }

            return this.pairingSettings;
        }

        public async Task<PairRecord> ProvidePairRecordForDeviceAsync(IDevice device)
        {
            PairingSettings settings = await this.GetPairingSettings();
            PairRecord pairRecord = new PairRecord()
            {
                RootCertificate = settings.RootCertificate,
                RootPrivateKey = settings.RootCertificatePrivateKey,
                HostCertificate = settings.RootCertificate,
                HostId = settings.HostId
            };

            // Only usbmux devices get a record; for any other device the method returns null.
            UsbmuxDevice usbmuxDevice = device as UsbmuxDevice;
            if (usbmuxDevice != null)
            {
                // Clearing the cache forces a fresh read, so the certificate map checked and
                // updated below is the one currently held by the settings service.
                this.pairingSettings = null;
                await TaskExtensions.OnDefaultScheduler(this.PopulatePairRecordAsync(usbmuxDevice, pairRecord));
                return pairRecord;
            }

            return null;
        }

        private async Task PopulatePairRecordAsync(UsbmuxDevice usbDevice, PairRecord pairRecord)
        {
            byte[] publicKeyData = await TaskExtensions.OnDefaultScheduler(PairRecordProvider.GetPublicKeyAsync(usbDevice));
            AsymmetricKeyParameter publicKey;
            // The PEM-decoded device key is compared against any stored certificate and used to
            // build a new one.
            PemHelper.TryDecode(Encoding.Default.GetString(publicKeyData), out publicKey);

            PairingSettings settings = await this.GetPairingSettings();

            byte[] deviceCertificateBytes = null;
            // Device certificates are stored as PEM text bytes keyed by the device serial number.
            if (settings.UsbDeviceCertificates.TryGetValue(usbDevice.SerialNumber, out deviceCertificateBytes))
            {
                this.RetrieveStoredDeviceCertificate(deviceCertificateBytes, publicKey, usbDevice, pairRecord, settings);
            }
            else
            {
                this.GenerateDeviceCertificate(publicKey, pairRecord, usbDevice, settings);
            }
        }

        private void RetrieveStoredDeviceCertificate(byte[] deviceCertificateBytes, AsymmetricKeyParameter publicKey,
            UsbmuxDevice usbDevice, PairRecord pairRecord, PairingSettings settings)
        {
            X509Certificate deviceCertificate;
            PemHelper.TryDecode<X509Certificate>(Encoding.Default.GetString(deviceCertificateBytes), out deviceCertificate);

            // A stored certificate is reused only if its key matches the key the device reports
            // now. Otherwise its entry is removed first, so the Add in GenerateDeviceCertificate
            // meets no existing entry for that serial.
            if (deviceCertificate.GetPublicKey().Equals(publicKey))
            {
                pairRecord.DeviceCertificate = deviceCertificate;
            }
            else
            {
                settings.UsbDeviceCertificates.Remove(usbDevice.SerialNumber);
                this.GenerateDeviceCertificate(publicKey, pairRecord, usbDevice, settings);
            }
        }

        private void GenerateDeviceCertificate(AsymmetricKeyParameter publicKey, PairRecord pairRecord, UsbmuxDevice usbDevice, PairingSettings settings)
        {
            pairRecord.PopulateDeviceCertificate(publicKey);
            // The certificate is stored in the same PEM form that RetrieveStoredDeviceCertificate
            // decodes.
            settings.UsbDeviceCertificates.Add(usbDevice.SerialNumber, Encoding.Default.GetBytes(PemHelper.Encode(pairRecord.DeviceCertificate)));

            // SaveSettings is not awaited, so this method returns before the save finishes.
            this.SaveSettings();
        }

        private async void SaveSettings()
        {
            ISettings settings = await this.UserSettingsService.GetSettings();
            PairingSettings pairingSettings = await this.GetPairingSettings();
            settings.Set<PairingSettings>(pairingSettings);
            this.UserSettingsService.SaveSettings();
        }

        private static async Task<byte[]> GetPublicKeyAsync(IDevice device)
        {
            // Opens a connection to the device's lockdown service port and wraps it in a lockdown
            // client. Both are disposed when the block ends.
            using (IStreamConnection connection = await TaskExtensions.OnDefaultScheduler(device.ConnectAsync(62078)))
            using (LockdownClient client = new LockdownClient(connection))
            {
                byte[] publicKey = await TaskExtensions.OnDefaultScheduler(client.GetValueAsync<byte[]>("DevicePublicKey"));
                // The session is stopped before the client and connection are disposed.
                await client.StopCurrentSessionAsync();
                return publicKey;
            }
        }
    }
}
