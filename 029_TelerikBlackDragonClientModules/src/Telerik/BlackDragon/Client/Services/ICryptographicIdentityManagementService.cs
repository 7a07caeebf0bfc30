/*
 * Loads or clears certificate requests and cryptographic identities, with each set handled
 * separately.
 */
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Services
{
    public interface ICryptographicIdentityManagementService
    {
        Task LoadCertificateRequestsAsync();

        Task LoadIdentitiesAsync();

        void ClearCertificateRequests();

        void ClearIdentities();
    }
}
