// Stand-in for the project-system base's project node with common file handling (Microsoft.VisualStudioTools.Project.CommonProjectNode):
// the node that a language project derives from, naming its factory, its launcher and its images.
using System;
using System.IO;
using Telerik.SelnoRex.DebugTarget;

namespace Microsoft.VisualStudioTools.Project
{
    public abstract class CommonProjectNode : ProjectNode
    {
        /// <summary>
        /// Where the derived project's own images start in the image list.
        /// </summary>
        public static readonly int ImageOffset = 0;

        protected CommonProjectNode(CommonProjectPackage package, System.Windows.Forms.ImageList imageList)
        {
            this.ProjectPackage = package;
            this.ImageList = imageList;
        }

        public CommonProjectPackage ProjectPackage { get; private set; }

        public System.Windows.Forms.ImageList ImageList { get; private set; }

        public virtual IFileNameValidator FileNameValidator
        {
            get { return null; }
        }

        public abstract Type GetProjectFactoryType();

        public abstract Type GetEditorFactoryType();

        public abstract string GetProjectName();

        public virtual string GetFormatList()
        {
            return string.Empty;
        }

        public virtual bool IsSpecialFile(string fileName)
        {
            return false;
        }

        public virtual int GetSpecialFileImageIndex(string fileName)
        {
            return -1;
        }

        public abstract Type GetLibraryManagerType();

        public abstract IProjectLauncher GetLauncher();

        public virtual IDebugLauncherSelectionService GetDebugTargetSelectionService()
        {
            return null;
        }

        public virtual bool ValidateFileRename(string oldFilePath, string newFilePath)
        {
            return this.FileNameValidator == null || this.FileNameValidator.ValidateFileOrFolderName(Path.GetFileName(newFilePath), out _);
        }
    }
}
