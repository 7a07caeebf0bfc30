/*
 * Deletes the project's data from the cloud build service once the base class has confirmed that
 * the user is authenticated.
 */
using Microsoft.Build.Framework;
using Telerik.BlackDragon.Client.Build.Services;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Build
{    
    public class RemoveProjectDataFromCloud : CloudTaskBase
    {
		public RemoveProjectDataFromCloud()
		{
		}
		
        [Required]
        public string ProjectName { get; set; }

        [Required]
        public string ProjectGuid { get; set; }
        
        protected override bool ExecuteAfterCheckingIdentity()
        {
            var projectInfo = ProjectInfoCreator.FromProjectName(ProjectName, ProjectGuid, null);
            var service = new BuildService(HttpServiceContext, Logger);

            // Wait blocks until the deletion ends; a failure throws AggregateException, which
            // ExecuteCore logs before returning false.
            service.DeleteProjectDataAsync(projectInfo).Wait();

            return true;
        }
    }
}
