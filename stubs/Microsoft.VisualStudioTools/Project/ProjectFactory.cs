// Stand-in for the project-system base's project factory (Microsoft.VisualStudioTools.Project.ProjectFactory):
// the IVsProjectFactory that the shell calls to open or create a project of the package's type.
using System;
using System.Runtime.InteropServices;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Flavor;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudioTools.Project
{
    public abstract class ProjectFactory : FlavoredProjectFactoryBase
    {
        /// <summary>
        /// The package that registered this factory.
        /// </summary>
        protected Package package;

        protected ProjectFactory(Package package)
        {
            this.package = package;
        }

        /// <summary>
        /// Creates the project node, loads the file into it, and hands the node to the shell.
        /// A new project's name is validated first.
        /// </summary>
        protected override void CreateProject(string fileName, string location, string name, uint flags, ref Guid projectGuid, out IntPtr project, out int canceled)
        {
            project = IntPtr.Zero;
            canceled = 0;

            string errorMessage;
            if ((flags & (uint)__VSCREATEPROJFLAGS.CPF_CLONEFILE) != 0 && !this.ValidateProjectName(name, out errorMessage))
            {
                throw new InvalidOperationException(errorMessage);
            }

            var node = this.CreateProjectCore();
            node.BuildEngine = this.PrepareBuildEngine();
            node.Load(fileName, location, name, flags, ref projectGuid, out canceled);
            if (canceled != 1)
            {
                project = Marshal.GetIUnknownForObject(node);
            }
        }

        protected abstract ProjectNode CreateProjectCore();

        /// <summary>
        /// The node that an outer (flavoring) project aggregates.
        /// </summary>
        protected override object PreCreateForOuter(IntPtr outerProjectIUnknown)
        {
            var node = this.CreateProjectCore();
            node.BuildEngine = this.PrepareBuildEngine();
            return node;
        }

        protected virtual bool ValidateProjectName(string projectName, out string errorMessage)
        {
            errorMessage = null;
            return true;
        }

        /// <summary>
        /// The project collection that project files of this factory are loaded into.
        /// </summary>
        protected virtual ProjectCollection PrepareBuildEngine()
        {
            return new ProjectCollection();
        }
    }
}
