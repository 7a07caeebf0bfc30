/*
 * Opens pages of the Everlive web portal by building their URLs from configuration and handing
 * each one to Process.Start. Every method first awaits the remote IEverliveSection from the
 * imported configuration service and reads its PortalElement. It then asks that element for one
 * page's URL, passing the account id, the application id and, for type-level pages, a type id. The
 * section is not cached, so each call fetches it again, and no method waits for the started
 * process.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Everlive.Configuration;
using Telerik.Ice.Client.Configuration;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services
{
    /// <summary>
    /// Exported to MEF as IPortalService, so consumers obtain it through composition rather than
    /// constructing this class, which is internal by default.
    /// </summary>
    [Export(typeof(IPortalService))]
    class PortalService : IPortalService
    {
        /// <summary>
        /// MEF composition fills this property, and it must be set before any Navigate method runs,
        /// since each one dereferences it first.
        /// </summary>
        [Import]
        public IConfigurationService ConfigurationService { get; set; }

        public async Task NavigateToHomePageAsync()
        {
            // Because the method is async, a failure here, or a null section or PortalElement,
            // surfaces as a faulted Task instead of being thrown to the caller directly.
            var section = await this.ConfigurationService.GetRemoteSectionAsync<IEverliveSection>();
            var portal = section.PortalElement;
            // The home page needs no ids, so the portal's URL is passed on exactly as configured.
            Process.Start(portal.PortalUrl);
        }

        /// <summary>
        /// Application-level pages take only the account and application ids, and the portal
        /// element alone decides how the URL is shaped from them.
        /// </summary>
        public async Task NavigateToProjectPageAsync(string accountId, Guid applicationId)
        {
            var section = await this.ConfigurationService.GetRemoteSectionAsync<IEverliveSection>();
            var portal = section.PortalElement;
            Process.Start(portal.ProjectUrl(accountId, applicationId));
        }

        public async Task NavigateToUsersPageAsync(string accountId, Guid applicationId)
        {
            var section = await this.ConfigurationService.GetRemoteSectionAsync<IEverliveSection>();
            var portal = section.PortalElement;
            Process.Start(portal.UsersUrl(accountId, applicationId));
        }

        public async Task NavigateToRolesPageAsync(string accountId, Guid applicationId)
        {
            var section = await this.ConfigurationService.GetRemoteSectionAsync<IEverliveSection>();
            var portal = section.PortalElement;
            Process.Start(portal.RolesUrl(accountId, applicationId));
        }

        public async Task NavigateToFilesPageAsync(string accountId, Guid applicationId)
        {
            var section = await this.ConfigurationService.GetRemoteSectionAsync<IEverliveSection>();
            var portal = section.PortalElement;
            Process.Start(portal.FilesUrl(accountId, applicationId));
        }

        public async Task NavigateToSettingsPageAsync(string accountId, Guid applicationId)
        {
            var section = await this.ConfigurationService.GetRemoteSectionAsync<IEverliveSection>();
            var portal = section.PortalElement;
            Process.Start(portal.SettingsUrl(accountId, applicationId));
        }

        public async Task NavigateToCloudCodeLogPageAsync(string accountId, Guid applicationId)
        {
            var section = await this.ConfigurationService.GetRemoteSectionAsync<IEverliveSection>();
            var portal = section.PortalElement;
            // The cloud code log page is reached through the portal's server log URL.
            Process.Start(portal.ServerLogUrl(accountId, applicationId));
        }

        /// <summary>
        /// Type-level pages add the content type id as a third argument when the URL is built.
        /// </summary>
        public async Task NavigateToItemsPageAsync(string accountId, Guid applicationId, Guid typeId)
        {
            var section = await this.ConfigurationService.GetRemoteSectionAsync<IEverliveSection>();
            var portal = section.PortalElement;
            Process.Start(portal.ItemsUrl(accountId, applicationId, typeId));
        }

        public async Task NavigateToStructurePageAsync(string accountId, Guid applicationId, Guid typeId)
        {
            var section = await this.ConfigurationService.GetRemoteSectionAsync<IEverliveSection>();
            var portal = section.PortalElement;
            Process.Start(portal.StructureUrl(accountId, applicationId, typeId));
        }

        public async Task NavigateToPermissionsPageAsync(string accountId, Guid applicationId, Guid typeId)
        {
            var section = await this.ConfigurationService.GetRemoteSectionAsync<IEverliveSection>();
            var portal = section.PortalElement;
            Process.Start(portal.PermissionsUrl(accountId, applicationId, typeId));
        }

        public async Task NavigateToCloudCodePageAsync(string accountId, Guid applicationId, Guid typeId)
        {
            var section = await this.ConfigurationService.GetRemoteSectionAsync<IEverliveSection>();
            var portal = section.PortalElement;
            Process.Start(portal.CloudCodeUrl(accountId, applicationId, typeId));
        }
    }
}
