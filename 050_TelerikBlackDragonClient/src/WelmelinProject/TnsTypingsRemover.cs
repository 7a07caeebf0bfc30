/*
 * An upgrade, limited to the NativeScriptProjectTypeGuid project type, that deletes
 * tns-core-modules folders found directly inside any typings folder under the project directory.
 * The same lazy directory search decides whether the upgrade is offered and which folders the
 * pre-close step deletes and removes from the project. The post-close step has no work to do.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudioTools;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    [Export(typeof(IProjectUpgrader))]
    public class TnsTypingsRemover : WelmelinProjectUpgraderBase
    {
        protected override string Description
        {
            get { return "AppBuilder 3.5 has introduced improved TypeScript support using npm modules. The tns-core-modules typings are now redundant and will be removed from your app."; }
        }

        protected override string DocumentationUrl
        {
            get { return "http://docs.example/platform/appbuilder/release-notes/v3-5"; }
        }

        protected override string Name
        {
            get { return "Removed redundant TNS typings"; }
        }

        /// <summary>
        /// Narrows the base class's two project types to this single one.
        /// </summary>
        public override IEnumerable<Guid> ProjectTypeGuids
        {
            get
            {
                yield return ProjectTypeIdentifiers.NativeScriptProjectTypeGuid;
            }
        }

        protected override bool IsUpgradable(string projectFileName)
        {
            var projectFileDirectory = Path.GetDirectoryName(projectFileName);

            // Any() stops the lazy search at the first matching folder.
            return this.GetTnsCoreModulesTypingsPaths(projectFileDirectory).Any();
        }

        protected override void PostSolutionCloseUpgradeCore(string projectFileName)
        {
        }

        protected override void PreSolutionCloseUpgradeCore(string projectFileName, IVsHierarchy hierarchy)
        {
            using(var collection = new ProjectCollection())
            {
                // Unload the project so that the files are not locked later when they need to be removed.
                collection.UnloadAllProjects(); 

                var projectFileDirectory = Path.GetDirectoryName(projectFileName);
                // The results are materialised before the loop, so the search finishes before any
                // folder is deleted.
                var tnsCoreModulesTypingsPaths = this.GetTnsCoreModulesTypingsPaths(projectFileDirectory).ToArray();
                var projectNode = hierarchy.GetProjectNode<WelmelinProjectNode>();

                foreach (var path in tnsCoreModulesTypingsPaths)
                {
                    this.FileSystemHelper.Delete(path);
                    this.FileSystemHelper.DeleteEmptyParents(path);
                    // The trailing separator turns C:\app\typings\tns-core-modules into
                    // C:\app\typings\tns-core-modules\ before the item is removed.
                    projectNode.RemoveItem(path + Path.DirectorySeparatorChar);
                }
            }
        }

        private IEnumerable<string> GetTnsCoreModulesTypingsPaths(string projectDirectory)
        {
            if (this.FileSystemHelper.DirectoryExists(projectDirectory))
            {
                // The typings folders are searched with AllDirectories, at any depth, and
                // tns-core-modules with TopDirectoryOnly. So app/lib/typings/tns-core-modules
                // matches, but app/typings/x/tns-core-modules does not.
                return this.FileSystemHelper.EnumerateDirectories(projectDirectory, "typings", SearchOption.AllDirectories)
                            .SelectMany(path => this.FileSystemHelper.EnumerateDirectories(path, "tns-core-modules", SearchOption.TopDirectoryOnly));
            }

            // A missing project directory yields an empty sequence, so the upgrade is not offered.
            return Enumerable.Empty<string>();
        }
    }
}
