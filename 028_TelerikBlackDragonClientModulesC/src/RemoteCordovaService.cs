/*
 * Exposes three Cordova operations for a project: reading its current platforms, migrating it to a
 * target version and adding a platform. Each public method asks the imported HTTP service context
 * for an executor of IApplicationCordovaServiceContract and awaits ExecuteAsync with a lambda that
 * calls the matching contract operation, passing the caller's arguments through unchanged.
 * HttpServiceContext must be set, normally by MEF composition, before any method runs.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;

#endregion

namespace Telerik.BlackDragon.Client.Modules.Cordova
{
    [Export(typeof(IRemoteCordovaService))]
    internal class RemoteCordovaService : IRemoteCordovaService
    {
        #region Properties

        #region [Import] IHttpServiceContext HttpServiceContext

        /// <summary>
        /// Every operation dereferences this context, so calling a method before it is set throws.
        /// </summary>
        [Import]
        public IHttpServiceContext HttpServiceContext { get; set; }

        #endregion

        #endregion

        #region IRemoteCordovaService Members

        async public Task<IEnumerable<DevicePlatform>> GetActivatedPlatformsAsync(ApplicationProjectInfo projectInfo)
        {
            return await this.GetApplicationRemoteExecutor().ExecuteAsync(o => o.GetCurrentPlatforms(projectInfo));
        }

        async public Task<MigrationResult> MigrateCordovaAsync(ApplicationProjectInfo projectInfo, Version targetVersion)
        {
            return await this.GetApplicationRemoteExecutor().ExecuteAsync(o => o.Migrate(projectInfo, targetVersion));
        }

        async public Task<MigrationResult> ActivatePlatformAsync(ApplicationProjectInfo projectInfo, DevicePlatform devicePlatform)
        {
            return await this.GetApplicationRemoteExecutor().ExecuteAsync(o => o.AddPlatform(projectInfo, devicePlatform));
        }

        #endregion

        #region Methods

        /// <summary>
        /// The executor is requested again on each call rather than cached, so each operation uses
        /// what the context supplies at that moment.
        /// </summary>
        private IOperationExecutor<IApplicationCordovaServiceContract> GetApplicationRemoteExecutor()
        {
            return HttpServiceContext.GetExecutor<IApplicationCordovaServiceContract>();
        }

        #endregion
    }
}
