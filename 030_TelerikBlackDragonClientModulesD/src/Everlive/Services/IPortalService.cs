/*
 * Declares asynchronous navigation to portal pages. The home page takes no arguments. The project,
 * settings, log, users, roles and files pages take an account id and an application id. The items,
 * structure, permissions and cloud code pages work on a single type, so they also need that type's
 * id.
 */
namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services
{
    using System;
    using System.Threading.Tasks;

    public interface IPortalService
    {
        Task NavigateToHomePageAsync();

        Task NavigateToProjectPageAsync(string accountId, Guid applicationId);

        Task NavigateToSettingsPageAsync(string accountId, Guid applicationId);

        Task NavigateToCloudCodeLogPageAsync(string accountId, Guid applicationId);

        Task NavigateToUsersPageAsync(string accountId, Guid applicationId);

        Task NavigateToRolesPageAsync(string accountId, Guid applicationId);

        Task NavigateToFilesPageAsync(string accountId, Guid applicationId);

        Task NavigateToItemsPageAsync(string accountId, Guid applicationId, Guid typeId);

        Task NavigateToStructurePageAsync(string accountId, Guid applicationId, Guid typeId);

        Task NavigateToPermissionsPageAsync(string accountId, Guid applicationId, Guid typeId);

        Task NavigateToCloudCodePageAsync(string accountId, Guid applicationId, Guid typeId);        
    }
}
