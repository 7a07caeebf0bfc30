// Stand-in for the project-system base's root node of a project (Microsoft.VisualStudioTools.Project.ProjectNode):
// the node that a project factory creates, sites and loads from an MSBuild project file.
using System;
using System.IO;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudioTools.Project
{
    public abstract class ProjectNode : HierarchyNode
    {
        /// <summary>
        /// The shell's services, as set by SetSite.
        /// </summary>
        public ServiceProvider Site { get; private set; }

        /// <summary>
        /// The project collection the project file is loaded into; the factory sets it before Load.
        /// </summary>
        public ProjectCollection BuildEngine { get; set; }

        public Microsoft.Build.Evaluation.Project BuildProject { get; private set; }

        public string FileName { get; private set; }

        public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider site)
        {
            this.Site = new ServiceProvider(site);
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Loads the project file. When the project is created from a template (CPF_CLONEFILE),
        /// the template is first copied to location\name with the template's extension.
        /// </summary>
        public virtual void Load(string fileName, string location, string name, uint flags, ref Guid iidProject, out int canceled)
        {
            canceled = 0;
            var projectFile = fileName;
            if ((flags & (uint)__VSCREATEPROJFLAGS.CPF_CLONEFILE) != 0)
            {
                projectFile = Path.Combine(location, name + Path.GetExtension(fileName));
                Directory.CreateDirectory(location);
                File.Copy(fileName, projectFile, true);
            }

            this.FileName = projectFile;
            this.BuildProject = (this.BuildEngine ?? ProjectCollection.GlobalProjectCollection).LoadProject(projectFile);
        }
    }
}
