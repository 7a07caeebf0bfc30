/*
 * Gives MEF consumers two asynchronous remote Everlive calls: each public method gets an executor
 * for the Everlive service contract from the imported HTTP service context and returns the task
 * from running one contract call. ServiceContext must be filled in by composition before any
 * method runs.
 */
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Common.Data.EverliveService;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services
{
    [Export(typeof(IEverliveService))]
    class EverliveService : IEverliveService
    {
        [Import]
        public IHttpServiceContext ServiceContext { get; set; }

        public Task<string> GetEverliveAuthorizationHeader()
        {
            var executor = this.GetRemoteExecutor();
            return executor.ExecuteAsync(c => c.GetAuthorizationHeader());
        }

        public Task<IEnumerable<EverliveApplicationData>> GetEverliveApplications(string accountId)
        {
            var executor = this.GetRemoteExecutor();
            // The lambda captures accountId and passes it through unchanged.
            return executor.ExecuteAsync(c => c.GetEverliveApplications(accountId));
        }

        /// <summary>
        /// The executor is requested from ServiceContext on every call rather than stored in a
        /// field.
        /// </summary>
        private IOperationExecutor<IEverliveServiceContract> GetRemoteExecutor()
        {
            return this.ServiceContext.GetExecutor<IEverliveServiceContract>();
        }
    }
}
