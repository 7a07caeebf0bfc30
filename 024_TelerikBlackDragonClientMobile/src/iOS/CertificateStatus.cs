/*
 * Outcomes of checking a signing certificate, each carrying the text shown to the user in its
 * Description attribute.
 */
using System.ComponentModel;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    public enum CertificateStatus
    {
        [Description("Certificate is valid.")]
        Valid,
        [Description("Certificate has expired.")]
        Expired,
        [Description("Please, import the certificate.")]
        NotFound,
    }
}
