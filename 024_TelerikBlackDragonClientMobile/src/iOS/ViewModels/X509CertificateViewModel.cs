/*
 * Wraps one X.509 certificate for display and derives its status on every read. The status depends
 * on whether a matching cryptographic identity exists and whether the certificate has expired.
 * Status, StatusDescription and IsValid all go through GetStatus, so they reflect the current
 * clock and the identities sequence as it is at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Telerik.BlackDragon.Client.Mobile.iOS.Properties;
using Telerik.BlackDragon.Client.Security;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels
{
    public class X509CertificateViewModel : ViewModelBase
    {
        private readonly X509Certificate2 certificate;
        /// <summary>
        /// Enumerated again on each status read rather than stored as a fixed list.
        /// </summary>
        private readonly IEnumerable<ICryptographicIdentity> identities;

        public X509CertificateViewModel(X509Certificate2 certificate, IEnumerable<ICryptographicIdentity> identities)
        {
            this.certificate = certificate;
            this.identities = identities;
        }

        public X509Certificate2 Certificate
        {
            get
            {
                return this.certificate;
            }
        }

        public string SimpleName
        {
            get
            {
                return this.certificate.GetNameInfo(X509NameType.SimpleName, false);
            }
        }

        public CertificateStatus Status
        {
            get
            {
                return this.GetStatus(this.certificate);
            }
        }

        public string StatusDescription
        {
            get
            {
                return this.Status.GetDisplayDescription();
            }
        }

        public bool IsValid
        {
            get
            {
                return this.Status == CertificateStatus.Valid;
            }
        }

        /// <summary>
        /// Checks for a matching identity first, so a certificate that has no identity reports
        /// NotFound even when it has also expired. Expiry compares NotAfter with local time, so a
        /// NotAfter equal to now already counts as Expired. NotBefore is not checked.
        /// </summary>
        private CertificateStatus GetStatus(X509Certificate2 certificate)
        {
            if (!this.identities.Any(i => i.Certificate.Equals(certificate)))
            {
                return CertificateStatus.NotFound;
            }

            if (certificate.NotAfter <= DateTime.Now)
            {
                return CertificateStatus.Expired;
            }

            return CertificateStatus.Valid;
        }
    }
}
