/*
 * Asks the cloud build service for a LiveSync token for the project identified by name, GUID and
 * optional application id, and exposes it as the LiveSyncToken output.
 */
using System;
using Microsoft.Build.Framework;
using Telerik.BlackDragon.Client.Build.Services;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Build
{
    using System.ComponentModel.Composition;

    public class GetLiveSyncToken : CloudTaskBase
    {
        private string liveSyncToken;

		public GetLiveSyncToken()
		{
		}
		
        [Required]
        public string ProjectName { get; set; }

        [Required]
        public string ProjectGuid { get; set; }

        public string ApplicationId { get; set; }

        [Output]
        public string LiveSyncToken
        {
            get
            {
                return this.liveSyncToken;
            }
        }

        protected override bool ExecuteAfterCheckingIdentity()
        {
            var service = new BuildService(HttpServiceContext, Logger);
            var projectInfo = ProjectInfoCreator.FromProjectName(ProjectName, ProjectGuid, ApplicationId);
            // Result blocks until the token arrives; a failed request throws AggregateException,
            // which the base ExecuteCore logs before returning false.
            this.liveSyncToken = service.GetLiveSyncToken(projectInfo).Result;
            
            return service != null;
        }
    }
}
