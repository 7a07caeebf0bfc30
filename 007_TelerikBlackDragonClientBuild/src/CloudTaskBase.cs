/*
 * Shared base for tasks that call the cloud service. Before any subclass work runs, it checks that
 * the imported authentication service reports an authenticated user. Any exception from the check
 * or the work becomes a logged error and a false result. Its logger writes both to the task's own
 * logger and to the imported default logger.
 */
using Microsoft.Build.Utilities;
using Telerik.BlackDragon.Client.Build.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Services.Implementation;

namespace Telerik.BlackDragon.Client.Build
{
    using System;
    using System.Security.Principal;
    using System.ComponentModel.Composition;

    public abstract class CloudTaskBase : ComposableTask
    {
        [Import]
        public IHttpServiceContext HttpServiceContext { get; set; }

        [Import(typeof(AuthenticationService))]
        public IAuthenticationService AuthenticationService { get; set; }

        [Import]
        public ILogger DefaultLogger { get; set; }

        /// <summary>
        /// Returns false and logs an error when there is no user or the user is not authenticated;
        /// on success it logs the user name.
        /// </summary>
        private bool CheckUserIdentity()
        {
            this.Logger.LogMessage("Checking user identity");

            var user = AuthenticationService.User;

            if (user != null && user.IsAuthenticated)
            {
                this.Logger.LogMessage(string.Format("User logged in as {0}", user.Name));
                return true;
            }
            
            this.Logger.LogException("You are not authorized to build on the cloud!");
            return false;
        }

        /// <summary>
        /// Subclass work runs only after the identity check passes. The catch logs both the message
        /// and the full exception text, so stack traces reach the build log.
        /// </summary>
        protected override bool ExecuteCore()
        {
            try
            {
                if (this.CheckUserIdentity())
                {
                    return this.ExecuteAfterCheckingIdentity();
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogException(string.Format("Build failed: {0}.\n{1}", ex.Message, ex));
            }

            return false;
        }

        /// <summary>
        /// Sends every message both to the logger built by the base task and to DefaultLogger,
        /// through CompositeLogger.
        /// </summary>
        protected override ILogger CreateLogger()
        {
            var buildTaskLogger = base.CreateLogger();
            return new CompositeLogger(new[] { buildTaskLogger, this.DefaultLogger });
        }
        
        protected abstract bool ExecuteAfterCheckingIdentity();
    }
}
