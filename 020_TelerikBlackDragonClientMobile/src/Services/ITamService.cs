/*
 * Asynchronous Tam operations: account status, groups and a check that the store exists. It also
 * covers application uploads and patch uploads for a project.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.TamService;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    public interface ITamService
    {
        Task<FeatureStatus> GetAccountStatus();

        Task<IEnumerable<TamGroupData>> GetGroups();

        Task VerifyStoreCreated();

        Task UploadApplication(ApplicationProjectInfo projectInfo, PublishSettings settings, string relativePackagePath);

        /// <summary>
        /// Same upload as the overload above, but the package is given as a URI instead of a
        /// relative path.
        /// </summary>
        Task UploadApplication(ApplicationProjectInfo projectInfo, PublishSettings settings, Uri packageUri);

        Task UploadPatch(ApplicationProjectInfo projectInfo, PatchData patchData);
    }
}
