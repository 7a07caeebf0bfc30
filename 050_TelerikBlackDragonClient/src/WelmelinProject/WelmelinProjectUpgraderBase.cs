/*
 * Shared frame for project upgraders. It describes the upgrade and asks the shell's query-edit
 * service whether the project files may be edited. It then runs the derived work in two steps: one
 * receives the project hierarchy, the other only the file path. Exceptions in either step are
 * caught and logged instead of thrown, and only the hierarchy step reports success as a boolean.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Extensions;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    [Export(typeof(IProjectUpgrader))]
    public abstract class WelmelinProjectUpgraderBase : IProjectUpgrader
    {
        [Import]
        public ILogger Logger { get; set; }

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public ISelnoRex SelnoRex { get; set; }

        /// <summary>
        /// Defaults to the two project type GUIDs yielded below; derived upgraders may narrow the
        /// list.
        /// </summary>
        public virtual IEnumerable<Guid> ProjectTypeGuids
        {
            get
            {
                yield return ProjectTypeIdentifiers.CordovaProjectTypeGuid;
                yield return ProjectTypeIdentifiers.NativeScriptProjectTypeGuid;
            }
        }

        protected abstract string Name { get; }

        protected abstract string DocumentationUrl { get; }

        protected abstract string Description { get; }

        public virtual bool Mandatory
        {
            get { return false; }
        }

        /// <summary>
        /// Any edit-check message is discarded; only the yes-or-no answer is returned.
        /// </summary>
        public virtual bool CanUpgrade(string projectFileName)
        {
            string message;
            return CanEditFiles(projectFileName, out message);
        }

        public bool PreSolutionCloseUpgrade(string projectFileName, IVsHierarchy hierarchy)
        {
            string errorMessage;
            var canEdit = this.CanEditFiles(projectFileName, out errorMessage);
            
            // When editing is refused, the core step never runs and the reason is logged at high
            // priority.
            if (!canEdit)
            {
                Logger.LogMessage("Can not apply {0} to {1}.", this.Name, projectFileName);
                Logger.Log(errorMessage, Category.Exception, Priority.High);
                return false;
            }

            try
            {
                this.PreSolutionCloseUpgradeCore(projectFileName, hierarchy);
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions are logged with the upgrader's name and turned into a false result
                // instead of propagating.
                Logger.LogException(this.ComposeConversionFailureMessage(ex));
            }

            return false;
        }

        public void PostSolutionCloseUpgrade(string projectFileName)
        {
            try
            {
                this.PostSolutionCloseUpgradeCore(projectFileName);
                // The success message is logged only if the core step returns without throwing.
                this.Logger.LogMessage("{0} has been applied to {1} successfully.", this.Name, projectFileName);
            }
            catch (Exception e)
            {
                this.Logger.LogException(this.ComposeConversionFailureMessage(e));
            }
        }

        /// <summary>
        /// Returns null when the upgrade does not apply, so callers must treat null as nothing to
        /// offer.
        /// </summary>
        public WorkspaceUpgradeInfo GetUpgradeDetails(string projectFileName)
        {
            if (this.IsUpgradable(projectFileName))
            {
                var upgradeDetails = new WorkspaceUpgradeInfo
                {
                    Name = this.Name,
                    Description = this.Description,
                    DocumentationUrl = this.DocumentationUrl,
                    Mandatory = this.Mandatory
                };

                return upgradeDetails;
            }

            return null;
        }

        protected abstract void PreSolutionCloseUpgradeCore(string projectFileName, IVsHierarchy hierarchy);

        protected abstract void PostSolutionCloseUpgradeCore(string projectFileName);

        protected abstract bool IsUpgradable(string projectFileName);

        private bool CanEditFiles(string projectFileFullPath, out string errorMessage)
        {
            errorMessage = string.Empty;

            // Gets IVsQueryEditQuerySave2 from SelnoRex under the SVsQueryEditQuerySave service
            // type. The CanEditFiles extension then decides the result and fills in the message.
            var queryEditQuerySave = this.SelnoRex.GetService<IVsQueryEditQuerySave2, SVsQueryEditQuerySave>();
            return queryEditQuerySave.CanEditFiles(this.FileSystemHelper, projectFileFullPath, out errorMessage);
        }

        private string ComposeConversionFailureMessage(Exception exception)
        {
            // For example, Name "Upgraded workspaces" with the exception message "Access denied"
            // gives "Upgraded workspaces could not be applied : Access denied".
            return string.Format("{0} could not be applied : {1}", this.Name, exception.Message);
        }
    }
}
