// Stand-in for the project-system base's project factory (Microsoft.VisualStudioTools.Project.ProjectFactory):
// the IVsProjectFactory that the shell calls to open or create a project of the package's type.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio;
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

        private ProjectCollection buildEngine;

        protected ProjectFactory(Package package)
        {
            this.package = package;
        }

        /// <summary>
        /// The project collection that project files of this factory are loaded into, prepared once.
        /// </summary>
        protected ProjectCollection BuildEngine
        {
            get { return this.buildEngine ?? (this.buildEngine = this.PrepareBuildEngine()); }
        }

        /// <summary>
        /// The shell sites the factory when it registers it: the build engine is prepared then, before any project opens.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            this.buildEngine = this.buildEngine ?? this.PrepareBuildEngine();
        }

        /// <summary>
        /// Creates the project node, loads the file into it, and hands the node to the shell. The node is made by the
        /// factory of the project's own type, the innermost of the file's ProjectTypeGuids: this factory, or the one
        /// the solution has registered for that type. A new project's name is validated first.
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

            var node = (ProjectNode)this.GetProjectTypeFactory(fileName).PreCreateForOuter(IntPtr.Zero);
            node.Load(fileName, location, name, flags, ref projectGuid, out canceled);
            if (canceled != 1)
            {
                project = Marshal.GetIUnknownForObject(node);
            }
        }

        private ProjectFactory GetProjectTypeFactory(string fileName)
        {
            var projectType = Utilities.GuidsArrayFromSemicolonDelimitedStringOfGuids(this.ProjectTypeGuids(fileName)).Last();
            if (projectType == this.GetType().GUID)
            {
                return this;
            }

            var solution = (IVsSolution)((System.IServiceProvider)this.package).GetService(typeof(SVsSolution));
            IVsProjectFactory factory;
            ErrorHandler.ThrowOnFailure(solution.GetProjectFactory(0, new[] { projectType }, fileName, out factory));
            return (ProjectFactory)factory;
        }

        /// <summary>
        /// The file's ProjectTypeGuids, outermost first; this factory's own type when the file names none. The file
        /// is evaluated with the build engine's global properties in a collection of its own, which it leaves again.
        /// </summary>
        protected override string ProjectTypeGuids(string file)
        {
            using (var collection = new ProjectCollection(this.BuildEngine.GlobalProperties))
            {
                var guids = collection.LoadProject(file).GetPropertyValue("ProjectTypeGuids");
                return string.IsNullOrEmpty(guids) ? this.GetType().GUID.ToString("B") : guids;
            }
        }

        protected abstract ProjectNode CreateProjectCore();

        /// <summary>
        /// The node, ready to load, that the factory of the project's type makes.
        /// </summary>
        protected override object PreCreateForOuter(IntPtr outerProjectIUnknown)
        {
            var node = this.CreateProjectCore();
            node.BuildEngine = this.BuildEngine;
            return node;
        }

        protected virtual bool ValidateProjectName(string projectName, out string errorMessage)
        {
            errorMessage = null;
            return true;
        }

        /// <summary>
        /// The project collection that project files of this factory are loaded into: the shell's global one, where
        /// every project of the solution is evaluated.
        /// </summary>
        protected virtual ProjectCollection PrepareBuildEngine()
        {
            return ProjectCollection.GlobalProjectCollection;
        }
    }
}
