// Stand-in for the project-system base's node kinds (Microsoft.VisualStudioTools.Project): files, folders,
// virtual folders, the references container, the item element behind a node, and the nodes' property objects.
// A file node reaches its open editor through the shell's running document table.
using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;

namespace Microsoft.VisualStudioTools.Project
{
    /// <summary>
    /// The project item (or a path that is not an item) that a node stands for.
    /// </summary>
    public class ProjectElement
    {
        private readonly ProjectNode project;
        private readonly string path;

        public ProjectElement(ProjectNode project, Microsoft.Build.Evaluation.ProjectItem item)
        {
            this.project = project;
            this.Item = item;
            this.path = item.EvaluatedInclude;
        }

        public ProjectElement(ProjectNode project, string path)
        {
            this.project = project;
            this.path = path;
        }

        public Microsoft.Build.Evaluation.ProjectItem Item { get; private set; }

        public string ItemTypeName
        {
            get { return this.Item != null ? this.Item.ItemType : null; }
        }

        public string GetFullPathForElement()
        {
            return CommonUtils.GetAbsoluteFilePath(this.project.ProjectHome, this.path);
        }

        public string GetMetadata(string name)
        {
            return this.Item != null ? this.Item.GetMetadataValue(name) : string.Empty;
        }
    }

    public class FileNode : HierarchyNode
    {
        public FileNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
        }

        public bool IsReadOnly { get; set; }

        /// <summary>
        /// The file's name with its extension.
        /// </summary>
        public string FileName
        {
            get { return System.IO.Path.GetFileName(this.Url); }
        }

        public virtual bool RenameDocument(string oldName, string newName)
        {
            return true;
        }

        /// <summary>
        /// Makes the node a member of the project again, or (false) leaves it a non-member.
        /// </summary>
        public void IncludeInProject(bool includeChildren)
        {
            this.IsNonMemberItem = !includeChildren && this.IsNonMemberItem;
        }
    }

    public class CommonFileNode : FileNode
    {
        public CommonFileNode(CommonProjectNode root, ProjectElement element)
            : base(root, element)
        {
        }

        /// <summary>
        /// Whether the shell has the file open in an editor.
        /// </summary>
        public bool IsOpenedInEditor()
        {
            IVsUIHierarchy hierarchy;
            uint itemId;
            IVsWindowFrame frame;
            return this.ProjectMgr.Site != null && Microsoft.VisualStudio.Shell.VsShellUtilities.IsDocumentOpen(this.ProjectMgr.Site, this.Url, Guid.Empty, out hierarchy, out itemId, out frame);
        }

        /// <summary>
        /// The text of the file's open editor buffer, unsaved edits included; null when no text buffer holds it.
        /// </summary>
        public string GetContentFromTextEditor()
        {
            var lines = this.GetTextLines();
            int lastLine, lastIndex;
            string text;
            if (lines == null || ErrorHandler.Failed(lines.GetLastLineIndex(out lastLine, out lastIndex)) || ErrorHandler.Failed(lines.GetLineText(0, 0, lastLine, lastIndex, out text)))
            {
                return null;
            }

            return text;
        }

        /// <summary>
        /// Puts the content in place of the whole text of the file's open editor buffer.
        /// </summary>
        public bool ReplaceContentInTextEditor(string content)
        {
            var lines = this.GetTextLines();
            int lastLine, lastIndex;
            if (lines == null || ErrorHandler.Failed(lines.GetLastLineIndex(out lastLine, out lastIndex)))
            {
                return false;
            }

            var text = Marshal.StringToCoTaskMemUni(content);
            try
            {
                return ErrorHandler.Succeeded(lines.ReplaceLines(0, 0, lastLine, lastIndex, text, content.Length, null));
            }
            finally
            {
                Marshal.FreeCoTaskMem(text);
            }
        }

        /// <summary>
        /// Saves the file's open document the way the flags say.
        /// </summary>
        public int Save(VSSAVEFLAGS flags)
        {
            var document = this.GetDocData() as IVsPersistDocData;
            if (document == null)
            {
                return VSConstants.S_OK;
            }

            string newName;
            int canceled;
            return document.SaveDocData(flags, out newName, out canceled);
        }

        /// <summary>
        /// The text buffer of the file's open document: the document data itself, or the buffer it provides.
        /// </summary>
        private IVsTextLines GetTextLines()
        {
            var data = this.GetDocData();
            var provider = data as IVsTextBufferProvider;
            IVsTextLines lines;
            return data as IVsTextLines ?? (provider != null && ErrorHandler.Succeeded(provider.GetTextBuffer(out lines)) ? lines : null);
        }

        /// <summary>
        /// The document data the running document table holds for the file, or null when it is not open.
        /// </summary>
        private object GetDocData()
        {
            var table = this.ProjectMgr.GetService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
            IVsHierarchy hierarchy;
            uint itemId, cookie;
            IntPtr docData;
            if (table == null || ErrorHandler.Failed(table.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, this.Url, out hierarchy, out itemId, out docData, out cookie)) || docData == IntPtr.Zero)
            {
                return null;
            }

            try
            {
                return Marshal.GetObjectForIUnknown(docData);
            }
            finally
            {
                Marshal.Release(docData);
            }
        }
    }

    public class FolderNode : HierarchyNode
    {
        public FolderNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
        }
    }

    public class CommonFolderNode : FolderNode
    {
        public CommonFolderNode(CommonProjectNode root, ProjectElement element)
            : base(root, element)
        {
        }
    }

    /// <summary>
    /// A folder of the tree that no folder on disk stands behind; its Url is the parent's folder plus its caption.
    /// </summary>
    public class VirtualFolderNode : HierarchyNode
    {
        public VirtualFolderNode(ProjectNode root)
            : base(root)
        {
        }

        public override string Url
        {
            get
            {
                var parentFolder = this.Parent != null && this.Parent.Url != null ? Path.GetDirectoryName(this.Parent.Url) : this.ProjectMgr.ProjectHome;
                return Path.Combine(parentFolder, this.Caption);
            }
        }
    }

    public class ReferenceContainerNode : HierarchyNode
    {
        public ReferenceContainerNode(ProjectNode root)
            : base(root)
        {
        }
    }

    /// <summary>
    /// The object that the Properties window shows for a node.
    /// </summary>
    [ComVisible(true)]
    public class NodeProperties
    {
        public NodeProperties(HierarchyNode node)
        {
            this.HierarchyNode = node;
        }

        [System.ComponentModel.Browsable(false)]
        public HierarchyNode HierarchyNode { get; private set; }

        public virtual string GetClassName()
        {
            return this.GetType().Name;
        }
    }

    /// <summary>
    /// Marks a property of a properties object as reachable from automation even when the Properties window hides it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class AutomationBrowsableAttribute : Attribute
    {
        public AutomationBrowsableAttribute(bool browsable)
        {
            this.Browsable = browsable;
        }

        public bool Browsable { get; private set; }
    }

    [Flags]
    public enum QueryStatusResult
    {
        NOTSUPPORTED = 0,
        SUPPORTED = 1,
        ENABLED = 2,
        LATCHED = 4,
        NINCHED = 8,
        INVISIBLE = 16,
    }

    public static class VsMenus
    {
        public static readonly Guid guidStandardCommandSet97 = VSConstants.GUID_VSStandardCommandSet97;
        public static readonly Guid guidStandardCommandSet2K = VSConstants.VSStd2K;
    }

    /// <summary>
    /// Names a file by its name alone; the project supplies the rules.
    /// </summary>
    public interface IFileNameValidator
    {
        bool ValidateFileOrFolderName(string name, out string errorMessage);
    }

    public class ProjectPropertyChangedArgs : EventArgs
    {
        public ProjectPropertyChangedArgs(string propertyName, string oldValue, string newValue)
        {
            this.PropertyName = propertyName;
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public string PropertyName { get; private set; }

        public string OldValue { get; private set; }

        public string NewValue { get; private set; }
    }

    public class FileChangedOnDiskEventArgs : EventArgs
    {
        public FileChangedOnDiskEventArgs(string fileName, _VSFILECHANGEFLAGS fileChangeFlag)
        {
            this.FileName = fileName;
            this.FileChangeFlag = fileChangeFlag;
        }

        public string FileName { get; private set; }

        public _VSFILECHANGEFLAGS FileChangeFlag { get; private set; }
    }
}

namespace Microsoft.VisualStudioTools.Project
{
    /// <summary>
    /// The part of a node that Solution Explorer redraws.
    /// </summary>
    [System.Flags]
    public enum UIHierarchyElement
    {
        None = 0,
        Icon = 1,
        SccState = 2,
        Caption = 4,
    }
}

namespace Microsoft.VisualStudioTools.Project
{
    /// <summary>
    /// OLE command status codes that the nodes return.
    /// </summary>
    public static class OleConstants
    {
        public const int OLECMDERR_E_NOTSUPPORTED = unchecked((int)0x80040100);
    }
}
