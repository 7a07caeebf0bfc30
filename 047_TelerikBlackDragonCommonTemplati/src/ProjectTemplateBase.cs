/*
 * Expands a project template whose content holds exactly one project element. ExpandCore first
 * writes the project file, then each top-level folder tree, then the remaining top-level project
 * items, and only after that the base class's template-level items. The project name is only
 * stored here, so subclasses must supply the archive and arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Templating.VisualStudio;

using SharpCompress.Archives;

namespace Telerik.BlackDragon.Common.Templating
{
    public abstract class ProjectTemplateBase : TemplateBase
    {
        private readonly string projectName;

        public string ProjectName
        {
            get { return this.projectName; }
        }

        /// <summary>
        /// Reading this loads and parses the template archive on first use. It returns the
        /// project's File attribute unchanged, without argument substitution.
        /// </summary>
        public string ProjectFileName
        {
            get
            {
                var project = this.GetProjectFromTemplate();
                return this.GetEffectiveProjectFileName(project);
            }
        }

        protected ProjectTemplateBase(string projectName)
        {
            this.projectName = projectName;
        }

        /// <summary>
        /// The project content is expanded before the base class's template-level items.
        /// </summary>
        internal override void ExpandCore(IEnumerable<TemplateArgument> arguments)
        {
            this.ExpandProject(arguments);
            base.ExpandCore(arguments);
        }

        private VSTemplateTemplateContentProject GetProjectFromTemplate()
        {
            // Single throws if the template has no project element or more than one.
            var project = this.VSTemplate.TemplateContent.Items.OfType<VSTemplateTemplateContentProject>().Single();
            return project;
        }

        private void ExpandProject(IEnumerable<TemplateArgument> arguments)
        {
            var project = this.GetProjectFromTemplate();

            this.ExpandProjectFile(project, arguments);

            var folders = project.Items.OfType<Folder>();
            foreach (var folder in folders)
            {
                this.ExpandFolder(folder, String.Empty, string.Empty, arguments);
            }

            // An item whose TargetFileName equals the project File is skipped, because
            // ExpandProjectFile already wrote that name.
            var items = project.Items.OfType<ProjectItem>().Where(item => item.TargetFileName != project.File);
            foreach (var item in items)
            {
                this.ExpandProjectItem(item, string.Empty, string.Empty, arguments);
            }
        }

        private void ExpandProjectFile(VSTemplateTemplateContentProject project, IEnumerable<TemplateArgument> arguments)
        {
            var fileContents = this.GetFileContents(project.File);

            if (project.ReplaceParameters)
            {
                fileContents = TemplateParser.Parse(fileContents, arguments);
            }

            var fileName = GetEffectiveProjectFileName(project);
            this.CreateFile(fileName, fileContents);
        }

        /// <summary>
        /// Returns the File attribute as it is, so the written project file keeps the name stored
        /// in the template.
        /// </summary>
        private string GetEffectiveProjectFileName(VSTemplateTemplateContentProject project)
        {
            string fileName = project.File;
            return fileName;
        }
    }
}
