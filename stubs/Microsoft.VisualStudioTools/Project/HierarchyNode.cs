// Stand-in for the project-system base's node of the solution explorer tree (Microsoft.VisualStudioTools.Project.HierarchyNode).
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudioTools.Project
{
    /// <summary>
    /// A node of a project's tree. Only the members that the project's code calls are here.
    /// </summary>
    public abstract class HierarchyNode
    {
        private readonly List<HierarchyNode> children = new List<HierarchyNode>();

        protected HierarchyNode()
        {
            this.IsVisible = true;
        }

        protected HierarchyNode(ProjectNode root)
            : this()
        {
            this.ProjectMgr = root;
        }

        protected HierarchyNode(ProjectNode root, ProjectElement element)
            : this(root)
        {
            this.ItemNode = element;
        }

        public ProjectNode ProjectMgr { get; set; }

        /// <summary>
        /// The item id the shell knows the node by; the project gives it when the node joins its tree.
        /// </summary>
        public uint ID { get; internal set; }

        public ProjectElement ItemNode { get; protected set; }

        public HierarchyNode Parent { get; set; }

        /// <summary>
        /// What a drop does with the dragged nodes.
        /// </summary>
        public enum DropEffect
        {
            None = 0,
            Copy = 1,
            Move = 2,
            Link = 4
        }

        public HierarchyNode FirstChild
        {
            get { return this.children.Count > 0 ? this.children[0] : null; }
        }

        public IEnumerable<HierarchyNode> AllChildren
        {
            get { return this.children.ToArray(); }
        }

        /// <summary>
        /// This node and every node below it.
        /// </summary>
        public IEnumerable<HierarchyNode> AllNodes
        {
            get
            {
                yield return this;
                foreach (var child in this.children.ToArray())
                {
                    foreach (var node in child.AllNodes)
                    {
                        yield return node;
                    }
                }
            }
        }

        public bool IsVisible { get; set; }

        public bool IsExcluded { get; set; }

        /// <summary>
        /// True for a file or folder that is on disk but not an item of the project.
        /// </summary>
        public bool IsNonMemberItem { get; set; }

        public virtual string Url
        {
            get { return this.ItemNode != null ? this.ItemNode.GetFullPathForElement() : null; }
        }

        public virtual string Caption
        {
            get { return System.IO.Path.GetFileName(this.Url); }
        }

        public virtual Guid ItemTypeGuid
        {
            get { return Guid.Empty; }
        }

        protected internal virtual int ImageIndex
        {
            get { return -1; }
        }

        protected virtual int OpenImageIndex
        {
            get { return this.ImageIndex; }
        }

        public virtual int SortPriority
        {
            get { return 0; }
        }

        public virtual CommandID MenuCommand { get; }

        public virtual VsStateIcon StateIconIndex
        {
            get { return VsStateIcon.STATEICON_NOSTATEICON; }
        }

        protected virtual bool CanRename
        {
            get { return true; }
        }

        public void AddChild(HierarchyNode node)
        {
            node.Parent = this;
            if (node.ID == 0)
            {
                node.ID = (this as ProjectNode ?? this.ProjectMgr).NextItemId();
            }

            this.children.Add(node);
            (this as ProjectNode ?? this.ProjectMgr)?.OnItemAdded(node);
        }

        public void RemoveChild(HierarchyNode node)
        {
            if (this.children.Remove(node))
            {
                (this as ProjectNode ?? this.ProjectMgr)?.OnItemDeleted(node);
            }
        }

        public virtual string GetMkDocument()
        {
            return this.Url;
        }

        public virtual string GetEditLabel()
        {
            return this.Caption;
        }

        public virtual int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
        }

        public virtual int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            result |= QueryStatusResult.SUPPORTED | QueryStatusResult.ENABLED;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// What a double-click or Enter on the node does.
        /// </summary>
        protected internal virtual void DoDefaultAction()
        {
        }

        /// <summary>
        /// Shows the shell's Add Item dialog for this node's folder, with the given category expanded and template selected;
        /// the dialog adds what the user picks through the project's IVsProject.AddItem.
        /// </summary>
        public int AddItemToHierarchy(HierarchyAddType addType, string expandedFolder, string selectedTemplate)
        {
            var dialog = this.ProjectMgr.GetService(typeof(SVsAddProjectItemDlg)) as IVsAddProjectItemDlg;
            if (dialog == null)
            {
                return VSConstants.E_FAIL;
            }

            var flags = addType == HierarchyAddType.AddNewItem
                ? (uint)(__VSADDITEMFLAGS.VSADDITEM_AddNewItems | __VSADDITEMFLAGS.VSADDITEM_SuggestTemplateName | __VSADDITEMFLAGS.VSADDITEM_AllowHiddenTreeView)
                : (uint)(__VSADDITEMFLAGS.VSADDITEM_AddExistingItems | __VSADDITEMFLAGS.VSADDITEM_AllowMultiSelect | __VSADDITEMFLAGS.VSADDITEM_AllowStickyFilter);
            var projectGuid = this.ProjectMgr.ProjectTypeGuid;
            var location = this.ProjectMgr.ProjectHome;
            var filter = string.Empty;
            int dontShowAgain;
            return dialog.AddProjectItemDlg(this.ID, ref projectGuid, this.ProjectMgr, flags, expandedFolder, selectedTemplate, ref location, ref filter, out dontShowAgain);
        }

        protected virtual NodeProperties CreatePropertiesObject()
        {
            return new NodeProperties(this);
        }

        protected virtual string PrepareSelectedNodesForClipBoard()
        {
            return this.GetMkDocument();
        }

        protected virtual int ExcludeFromProjectOverride()
        {
            this.IsNonMemberItem = true;
            return VSConstants.S_OK;
        }
    }
}

namespace Microsoft.VisualStudioTools.Project
{
    /// <summary>
    /// Which Add Item dialog a node shows.
    /// </summary>
    public enum HierarchyAddType
    {
        AddNewItem,
        AddExistingItem
    }
}
