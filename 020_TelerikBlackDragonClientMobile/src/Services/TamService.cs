/*
 * Exports ITamService as a thin remote client: each method asks the imported HTTP service context
 * for an executor, runs one contract call and returns the executor's task. Account status, groups
 * and store verification use the general contract. Uploads and patches carry project info and use
 * the application-scoped one.
 */
namespace Telerik.BlackDragon.Client.Mobile.Services
{
    using System.ComponentModel.Composition;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Common.Data;
    using Common.Data.TamService;
    using ServerClient;

    [Export(typeof(ITamService))]
    public class TamService : ITamService
    {
        [Import]
        public IHttpServiceContext HttpServiceContext { get; set; }

        public Task<FeatureStatus> GetAccountStatus()
        {
            return this.GetRemoteExecutor().ExecuteAsync(
                serviceContract => serviceContract.GetAccountStatus());
        }

        public Task<IEnumerable<TamGroupData>> GetGroups()
        {
            return this.GetRemoteExecutor().ExecuteAsync(
                serviceContract => serviceContract.GetGroups());
        }

        public Task VerifyStoreCreated()
        {
            return this.GetRemoteExecutor().ExecuteAsync(serviceContract => serviceContract.VerifyStoreCreated());
        }

        /// <summary>
        /// Passes the relative package path through unchanged, with no local checks.
        /// </summary>
        public Task UploadApplication(
            ApplicationProjectInfo projectInfo,
            PublishSettings settings,
            string relativePackagePath)
        {
            return this.GetApplicationRemoteExecutor().ExecuteAsync(
                serviceContract => serviceContract.UploadApplication(projectInfo, settings, relativePackagePath));
        }

        /// <summary>
        /// Overload that takes a package URI instead of a relative path, and it maps to the
        /// contract's separate UploadApplicationFromUri operation.
        /// </summary>
        public Task UploadApplication(
            ApplicationProjectInfo projectInfo,
            PublishSettings settings,
            System.Uri packageUri)
        {
            return this.GetApplicationRemoteExecutor().ExecuteAsync(
                serviceContract =>
                serviceContract.UploadApplicationFromUri(projectInfo, settings, packageUri));
        }

        /// <summary>
        /// The patch data goes to the application-scoped contract together with the project info.
        /// </summary>
        public Task UploadPatch(ApplicationProjectInfo projectInfo, PatchData patchData)
        {
            return this.GetApplicationRemoteExecutor().ExecuteAsync(
                serviceContract => serviceContract.UploadPatch(projectInfo, patchData));
        }

        /// <summary>
        /// Executors are requested on every call and never cached in this class.
        /// </summary>
        private IOperationExecutor<ITamServiceContract> GetRemoteExecutor()
        {
            return this.HttpServiceContext.GetExecutor<ITamServiceContract>();
        }

        private IOperationExecutor<IApplicationTamServiceContract> GetApplicationRemoteExecutor()
        {
            return this.HttpServiceContext.GetExecutor<IApplicationTamServiceContract>();
        }
    }
}
