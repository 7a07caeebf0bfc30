/*
 * Contract to load provisions asynchronously and to clear the loaded ones.
 */
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.iOS.Services
{
    public interface IMobileProvisionManagementService
    {
        Task LoadProvisionsAsync();

        void ClearProvisions();
    }
}
