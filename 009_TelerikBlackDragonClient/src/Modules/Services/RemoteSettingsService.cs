/*
 * Exposes user-level and solution-level settings as raw streams by forwarding each call to a
 * remote service contract through an operation executor. Settings addressed by a file name go
 * through IRawSettingsServiceContract, and settings tied to an ApplicationInfo go through
 * IApplicationRawSettingsServiceContract. Each call asks the imported ServiceContext for its
 * executor again, so ServiceContext must be set by composition before any method runs.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Modules.Services
{
    [Export(typeof(IRemoteSettingsService))]
    public class RemoteSettingsService : IRemoteSettingsService
    {
        [Import]
        public IHttpServiceContext ServiceContext { get; set; }

        public Task<Stream> GetUserSettings(string file)
        {
            return this.GetRemoteExecutor().ExecuteAsync(s => s.GetUserSettings(file));
        }

        public Task SaveUserSettings(string file, Stream content)
        {
            // The contract takes the stream before the file name, the reverse of this method's
            // parameter order.
            return this.GetRemoteExecutor().ExecuteAsync(s => s.SaveUserSettings(content, file));
        }


        public Task<Stream> GetSolutionUserSettings(ApplicationInfo applicationInfo)
        {
            return this.GetApplicationRemoteExecutor().ExecuteAsync(s => s.GetSolutionUserSettings(applicationInfo));
        }

        public Task SaveSolutionUserSettings(ApplicationInfo applicationInfo, Stream content)
        {
            return this.GetApplicationRemoteExecutor().ExecuteAsync(s => s.SaveSolutionUserSettings(applicationInfo, content));
        }

        private IOperationExecutor<IRawSettingsServiceContract> GetRemoteExecutor()
        {
            return this.ServiceContext.GetExecutor<IRawSettingsServiceContract>();
        }

        private IOperationExecutor<IApplicationRawSettingsServiceContract> GetApplicationRemoteExecutor()
        {
            return this.ServiceContext.GetExecutor<IApplicationRawSettingsServiceContract>();
        }
    }
}
