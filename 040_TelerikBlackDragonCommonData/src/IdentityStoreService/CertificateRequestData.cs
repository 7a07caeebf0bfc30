/*
 * Holds a certificate request's unique name and its subject.
 */
namespace Telerik.BlackDragon.Common.Data.IdentityStoreService
{
    public class CertificateRequestData
    {
        public string UniqueName { get; set; }

        public string Subject { get; set; }
    }
}
