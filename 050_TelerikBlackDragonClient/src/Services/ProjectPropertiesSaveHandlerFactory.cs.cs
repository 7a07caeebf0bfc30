/*
 * Supplies save handlers that persist a project's properties, creating a new handler bound to the
 * given project context on every request.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Services;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Services
{
    [Export(typeof(IProjectPropertiesSaveHandlerFactory))]
    internal sealed class ProjectPropertiesSaveHandlerFactory : IProjectPropertiesSaveHandlerFactory
    {
        public ISaveHandler GetSaveHandler(IProjectContext projectContext)
        {
            return new ProjectPropertiesSaveHandler(projectContext);
        }

        private class ProjectPropertiesSaveHandler : ISaveHandler
        {
            private readonly IProjectContext projectContext;

            public ProjectPropertiesSaveHandler(IProjectContext projectContext)
            {
                this.projectContext = projectContext;
            }

            /// <summary>
            /// Does nothing; the handler keeps no batch state, and SaveAsync does all the work.
            /// </summary>
            public void BeginBatchSaveOperation()
            {
            }

            /// <summary>
            /// When the framework version recorded in the project metadata differs from the
            /// context's target, the migration is awaited first so that the following Save writes
            /// the migrated project. If the migration throws, Save is skipped.
            /// </summary>
            public async Task SaveAsync()
            {
                if (this.projectContext.Project.Metadata.GetFrameworkVersion() != this.projectContext.TargetFrameworkVersion)
                {
                    await this.projectContext.Project.MigrateFrameworkAsync(this.projectContext.TargetFrameworkVersion);
                }

                this.projectContext.GetProject<WelmelinProjectNode>().Save();
            }
        }
    }
}
