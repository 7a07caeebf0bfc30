/*
 * Declares a contract for setting a project's properties asynchronously, either one at a time or
 * grouped between BeginBatchSaveOperation and SendBatchSaveOperationAsync for that project, plus a
 * metadata-changed event.
 */
using System;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Project
{
    public interface IServerProjectMetadataService
    {
        event EventHandler<ProjectMetadataChangedEventArgs> ProjectMetadataChanged;

        void BeginBatchSaveOperation(IProject project);

        Task SendBatchSaveOperationAsync(IProject project);

        Task SetProjectPropertyAsync(IProject project, string propertyName, string propertyValue, string buildConfiguration);
    }
}
