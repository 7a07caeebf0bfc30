/*
 * MEF-exported factory that the editor asks for a completion source for html and htmlx buffers.
 * Once its imports are satisfied, it fetches the DTE automation object. On each request it finds
 * the active project: the first project in the active solution selection, or else the single
 * project of a one-project solution. A source is created only when that project is an
 * IWelmelinProject whose framework is ProjectFramework.NativeScript. Each source gets its own
 * SchemaManager bound to that project; otherwise null means this provider contributes nothing.
 */
using EnvDTE;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Language.Intellisense;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Utilities;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Client.Intellisense.HtmlNavigation;
using Telerik.BlackDragon.Client.Intellisense.Schema;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Project;
using Microsoft.VisualStudio.Text;

namespace Telerik.BlackDragon.Client.Intellisense
{
    /// <summary>
    /// This class causes the source to be instantiated when it is needed.
    /// </summary>
    [Export(typeof(ICompletionSourceProvider))]
    [Order(Before = "default")]
    [ContentType("htmlx")]//Iternal extension for html support in mpf
    [ContentType("html")]
    [Name("{N} HTML Completion Source Provider")]
    public partial class NativeScriptHtmlCompletionSourceProvider : ICompletionSourceProvider, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Set in OnImportsSatisfied and used by every project lookup.
        /// </summary>
        private DTE dte;

        [Import]
        public IHtmlDocumentNavigatorService HtmlDocumentNavigatorService { get; set; }

        /// <summary>
        /// Service providers provide access to plugins and other services provided in MEF container.
        /// </summary>
        [Import(typeof(SVsServiceProvider))]
        public IServiceProvider ServiceProvider { get; set; }

        [Import(typeof(ISchemaModelProvider))]
        public ISchemaModelProvider SchemaModelProvider { get; set; }

        public void OnImportsSatisfied()
        {
            // MEF calls this after all imports are set, so ServiceProvider is available here.
            this.dte = (DTE)ServiceProvider.GetService(typeof(DTE));
        }

        /// <summary>
        /// Create completion source instance with current text buffer
        /// </summary>
        /// <param name="textBuffer">Text buffer that is used for completion.</param>
        /// <returns>Initialized completion source instance.</returns>
        public ICompletionSource TryCreateCompletionSource(ITextBuffer textBuffer)
        {
            var project = this.GetActiveProject();

            if (project == null || project.Metadata.GetFramework() != ProjectFramework.NativeScript)
            {
                return null;
            }

            // The schema manager reads the framework version from this project each time a schema
            // is requested.
            var schemaManager = new SchemaManager(project, SchemaModelProvider);
            return new NativeScriptHtmlCompletionSource(textBuffer, HtmlDocumentNavigatorService, schemaManager);
        }

        /// <summary>
        /// The project node behind the active automation project, when it is a mobile project.
        /// </summary>
        private IWelmelinProject GetActiveProject()
        {
            var project = this.GetActiveProjectAutomationObject();
            // Yields null when the automation project's Object is not an IWelmelinProject.
            return project != null ? project.Object as IWelmelinProject : null;
        }

        private EnvDTE.Project GetActiveProjectAutomationObject()
        {
            var activeProjects = this.GetActiveProjectsSafe();
            // Only the first automation project among the selected items is used; items of other
            // types are skipped.
            return activeProjects.OfType<EnvDTE.Project>().FirstOrDefault();
        }

        private System.Collections.Generic.IEnumerable<object> GetActiveProjectsSafe()
        {
            try
            {
                // A value that is not an object array becomes null here and is handled like an
                // empty selection.
                var activeProjects = dte.ActiveSolutionProjects as object[];
                if (activeProjects == null || activeProjects.Length == 0)
                {
                    var project = GetProjectIfOnlyOne();
                    if (project != null)
                    {
                        return new object[] { project };
                    }
                }

                // With no selection and not exactly one project in the solution, this returns an
                // empty sequence.
                return activeProjects ?? Enumerable.Empty<object>();
            }
            catch
            {
            }

            return Enumerable.Empty<object>();
        }

        private EnvDTE.Project GetProjectIfOnlyOne()
        {
            var solutionProjects = dte.Solution.Projects;
            if (solutionProjects.Count == 1)
            {
                // Automation collections are indexed from 1, so Item(1) is the solution's only
                // project.
                var project = solutionProjects.Item(1);
                if (project != null)
                {
                    return project;
                }
            }

            return null;
        }
    }
}
