// Stand-in for the project-system base's automation object of a project (Microsoft.VisualStudioTools.Project.Automation.OAProject):
// the EnvDTE.Project that the hierarchy hands out as its VSHPROPID_ExtObject, whose Object is the project node.
using System;
using System.Runtime.InteropServices;

namespace Microsoft.VisualStudioTools.Project.Automation
{
    [ComVisible(true)]
    public class OAProject : EnvDTE.Project
    {
        private readonly ProjectNode project;

        public OAProject(ProjectNode project)
        {
            this.project = project;
        }

        public object Object
        {
            get { return this.project; }
        }

        public string Name
        {
            get { return this.project.Caption; }
            // Setting Name throws here, unlike EnvDTE, where an automation client renames the
            // project this way.
            set { throw new NotSupportedException(); }
        }

        public string FileName
        {
            get { return this.project.FileName; }
        }

        public string FullName
        {
            get { return this.project.FileName; }
        }

        public string UniqueName
        {
            get { return this.project.FileName; }
        }

        public string Kind
        {
            get { return this.project.ProjectTypeGuid.ToString("B"); }
        }

        public EnvDTE.DTE DTE
        {
            get { return (EnvDTE.DTE)this.project.GetService(typeof(EnvDTE.DTE)); }
        }

        public EnvDTE.Projects Collection
        {
            get { return this.DTE.Solution.Projects; }
        }

        public bool IsDirty
        {
            get
            {
                int dirty;
                this.project.IsDirty(out dirty);
                return dirty != 0;
            }

            set { throw new NotSupportedException(); }
        }

        public bool Saved
        {
            get { return !this.IsDirty; }
            set { throw new NotSupportedException(); }
        }

        public void Save(string FileName = "")
        {
            this.project.Save(FileName, 1, 0);
        }

        public void SaveAs(string NewFileName)
        {
            this.project.Save(NewFileName, 1, 0);
        }

        public EnvDTE.ProjectItems ProjectItems
        {
            // ProjectItems gives null here, unlike EnvDTE, where a project hands out the
            // collection of its items.
            get { return null; }
        }

        public EnvDTE.Properties Properties
        {
            get { return null; }
        }

        public EnvDTE.ConfigurationManager ConfigurationManager
        {
            get { return null; }
        }

        public EnvDTE.Globals Globals
        {
            get { return null; }
        }

        public EnvDTE.ProjectItem ParentProjectItem
        {
            get { return null; }
        }

        public EnvDTE.CodeModel CodeModel
        {
            get { return null; }
        }

        public object ExtenderNames
        {
            get { return new string[0]; }
        }

        public string ExtenderCATID
        {
            get { return null; }
        }

        public object get_Extender(string ExtenderName)
        {
            return null;
        }

        public void Delete()
        {
            throw new NotSupportedException();
        }
    }
}
