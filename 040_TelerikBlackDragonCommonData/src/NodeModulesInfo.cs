/*
 * Reports the state of one npm install operation, identified by an operation id, with its status,
 * log and, when finished, the installed modules and a combined definitions URL. The static
 * factories build each valid shape: NotSupported and Failed carry only status and log, InProgress
 * accepts only the three working statuses, and Completed fills in every field.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System.Collections.Generic;
    using System.Linq;

    public class NodeModulesInfo
    {     
        /// <summary>
        /// The only statuses InProgress accepts.
        /// </summary>
        private static readonly NpmInstallStatus[] inProgressStatuses = 
        {
            NpmInstallStatus.Installing,
            NpmInstallStatus.FetchingDefinitions,
            NpmInstallStatus.Uploading
        };

        public string CombinedDtsUrl { get; set; }

        public IEnumerable<ProjectItemInfo> NodeModules { get; set; }

        public NpmInstallStatus OperationStatus { get; set; }

        public string Log { get; set; }

        public string OperationId { get; set; }

        public static NodeModulesInfo NotSupported(string operationId)
        {
            return new NodeModulesInfo(NpmInstallStatus.NotSupported, operationId);
        }

        public static NodeModulesInfo InProgress(string operationId, NpmInstallStatus status, string log)
        {
            // The message lists the allowed statuses joined by " ,", as in "Installing
            // ,FetchingDefinitions ,Uploading".
            Argument.Assert(
                inProgressStatuses.Contains(status),
                string.Format("Only {0} states are valid for InProgress.", string.Join(" ,", inProgressStatuses)));

            return new NodeModulesInfo(status, operationId) { Log = log };
        }

        public static NodeModulesInfo Completed(string operationId, string combinedDtsUrl, IEnumerable<ProjectItemInfo> nodeModules, string log)
        {
            // The only factory that sets CombinedDtsUrl and NodeModules; the other factories leave
            // them null.
            return new NodeModulesInfo(NpmInstallStatus.Completed, operationId)
                                          {
                CombinedDtsUrl = combinedDtsUrl,
                NodeModules = nodeModules,
                Log = log,
            };
        }

        public static NodeModulesInfo Failed(string operationId, string log)
        {
            return new NodeModulesInfo(NpmInstallStatus.Failed, operationId) { Log = log};
        }

        /// <summary>
        /// Public, so callers can also build any status directly without the check in InProgress.
        /// </summary>
        public NodeModulesInfo(NpmInstallStatus status, string operationId)
        {
            OperationId = operationId;
            this.OperationStatus = status;
        }
    }
}
