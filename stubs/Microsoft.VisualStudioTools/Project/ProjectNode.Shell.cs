// Stand-in for the project-system base's root node (Microsoft.VisualStudioTools.Project.ProjectNode), the part the
// shell talks to: item ids, commands routed to the nodes, the documents of the project (IVsProject), its project
// types (IVsAggregatableProject), its automation object, the selection, the project designer and redrawing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudioTools.Project.Automation;

namespace Microsoft.VisualStudioTools.Project
{
    public abstract partial class ProjectNode : IVsProject, IVsAggregatableProject
    {
        private readonly Dictionary<uint, IVsHierarchyEvents> hierarchyEventSinks = new Dictionary<uint, IVsHierarchyEvents>();
        private uint lastEventCookie;
        private uint lastItemId;
        private OAProject automationObject;

        /// <summary>
        /// The project type the project is of: the innermost of its project type GUIDs.
        /// </summary>
        public Guid ProjectTypeGuid
        {
            get
            {
                string guids;
                ((IVsAggregatableProject)this).GetAggregateProjectTypeGuids(out guids);
                return Utilities.GuidsArrayFromSemicolonDelimitedStringOfGuids(guids).LastOrDefault();
            }
        }

        internal uint NextItemId()
        {
            return ++this.lastItemId;
        }

        public HierarchyNode NodeFromItemId(uint itemId)
        {
            return this.AllNodes.FirstOrDefault(node => node.ID == itemId);
        }

        /// <summary>
        /// The automation project (EnvDTE.Project) whose Object is this node.
        /// </summary>
        public EnvDTE.Project GetAutomationObject()
        {
            return this.automationObject ?? (this.automationObject = new OAProject(this));
        }

        /// <summary>
        /// Opens the project designer (the project's property pages) in the shell.
        /// </summary>
        public void OpenSettingsWindow()
        {
            var openDocument = this.GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;
            if (openDocument == null)
            {
                return;
            }

            var editor = VSConstants.GUID_ProjectDesignerEditor;
            var view = VSConstants.LOGVIEWID_Primary;
            IVsWindowFrame frame;
            ErrorHandler.ThrowOnFailure(openDocument.OpenSpecificEditor(0, this.FileName, ref editor, null, ref view, this.Caption, this, VSConstants.VSITEMID_ROOT, IntPtr.Zero, (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)this.GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)), out frame));
            if (frame != null)
            {
                ErrorHandler.ThrowOnFailure(frame.Show());
            }
        }

        /// <summary>
        /// The nodes of this project that are selected in the shell.
        /// </summary>
        public IList<HierarchyNode> GetSelectedNodes()
        {
            var selected = new List<HierarchyNode>();
            var monitorSelection = this.GetService(typeof(SVsShellMonitorSelection)) as IVsMonitorSelection;
            if (monitorSelection == null)
            {
                return selected;
            }

            IntPtr hierarchyPointer = IntPtr.Zero, containerPointer = IntPtr.Zero;
            try
            {
                uint itemId;
                IVsMultiItemSelect multiSelect;
                ErrorHandler.ThrowOnFailure(monitorSelection.GetCurrentSelection(out hierarchyPointer, out itemId, out multiSelect, out containerPointer));
                if (itemId != VSConstants.VSITEMID_SELECTION)
                {
                    if (hierarchyPointer != IntPtr.Zero && Utilities.IsSameComObject(this, Marshal.GetObjectForIUnknown(hierarchyPointer)))
                    {
                        selected.Add(this.NodeFromItemId(itemId));
                    }
                }
                else if (multiSelect != null)
                {
                    uint count;
                    int isSingleHierarchy;
                    ErrorHandler.ThrowOnFailure(multiSelect.GetSelectionInfo(out count, out isSingleHierarchy));
                    var items = new VSITEMSELECTION[count];
                    ErrorHandler.ThrowOnFailure(multiSelect.GetSelectedItems(0, count, items));
                    selected.AddRange(items.Where(item => Utilities.IsSameComObject(this, item.pHier)).Select(item => this.NodeFromItemId(item.itemid)));
                }
            }
            finally
            {
                if (hierarchyPointer != IntPtr.Zero)
                {
                    Marshal.Release(hierarchyPointer);
                }

                if (containerPointer != IntPtr.Zero)
                {
                    Marshal.Release(containerPointer);
                }
            }

            selected.RemoveAll(node => node == null);
            return selected;
        }

        /// <summary>
        /// Tells the shell's views of the hierarchy that the node's icon, caption or source control state changed.
        /// </summary>
        public void ReDrawNode(HierarchyNode node, UIHierarchyElement element)
        {
            foreach (var sink in this.hierarchyEventSinks.Values.ToArray())
            {
                if ((element & UIHierarchyElement.Icon) != 0)
                {
                    sink.OnPropertyChanged(node.ID, (int)__VSHPROPID.VSHPROPID_IconIndex, 0);
                }

                if ((element & UIHierarchyElement.Caption) != 0)
                {
                    sink.OnPropertyChanged(node.ID, (int)__VSHPROPID.VSHPROPID_Caption, 0);
                }

                if ((element & UIHierarchyElement.SccState) != 0)
                {
                    sink.OnPropertyChanged(node.ID, (int)__VSHPROPID.VSHPROPID_StateIconIndex, 0);
                }
            }
        }

        /// <summary>
        /// Adds an item template (a .vstemplate, or a .zip that holds one) to the folder: the template's first item is
        /// written as fileName, the others under their own names.
        /// </summary>
        public HierarchyNode AddFromTemplate(string templatePath, string folder, string fileName)
        {
            Directory.CreateDirectory(folder);
            if (string.Equals(Path.GetExtension(templatePath), ".zip", StringComparison.OrdinalIgnoreCase))
            {
                using (var archive = ZipFile.OpenRead(templatePath))
                {
                    var template = archive.Entries.First(entry => entry.FullName.EndsWith(".vstemplate", StringComparison.OrdinalIgnoreCase));
                    using (var stream = template.Open())
                    {
                        this.AddTemplateItems(XDocument.Load(stream), name => archive.GetEntry(name).Open(), folder, fileName);
                    }
                }
            }
            else
            {
                var templateFolder = Path.GetDirectoryName(templatePath);
                this.AddTemplateItems(XDocument.Load(templatePath), name => File.OpenRead(Path.Combine(templateFolder, name)), folder, fileName);
            }

            return this.FindPhysicalNodeByFullPath(Path.Combine(folder, fileName));
        }

        private void AddTemplateItems(XDocument template, Func<string, Stream> open, string folder, string fileName)
        {
            // The template's files are copied byte for byte. The shell's template wizard, which
            // the library runs for an item template, replaces template parameters such as
            // $safeitemname$. That replacement does not happen here.
            var items = template.Descendants().Where(element => element.Name.LocalName == "ProjectItem").Select(element => element.Value.Trim());
            var first = true;
            foreach (var item in items)
            {
                var target = Path.Combine(folder, first ? fileName : Path.GetFileName(item));
                first = false;
                using (var source = open(item))
                using (var file = File.Create(target))
                {
                    source.CopyTo(file);
                }

                this.AddItem(target);
            }
        }

        #region IVsUIHierarchy

        public int QueryStatusCommand(uint itemid, ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
        {
            var node = this.NodeFromItemId(itemid);
            if (node == null)
            {
                return VSConstants.E_INVALIDARG;
            }

            for (var i = 0; i < cCmds; i++)
            {
                bool handled;
                var result = this.QueryStatusCommandFromOleCommandTarget(pguidCmdGroup, prgCmds[i].cmdID, out handled);
                if (!handled)
                {
                    var hr = node.QueryStatusOnNode(pguidCmdGroup, prgCmds[i].cmdID, pCmdText, ref result);
                    if (ErrorHandler.Failed(hr))
                    {
                        return hr;
                    }
                }

                if (result == QueryStatusResult.NOTSUPPORTED)
                {
                    return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
                }

                prgCmds[i].cmdf = (uint)result;
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// A double-click or Enter in Solution Explorer runs the node's default action; other commands go to the node.
        /// </summary>
        public int ExecCommand(uint itemid, ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            var node = this.NodeFromItemId(itemid);
            if (node == null)
            {
                return VSConstants.E_INVALIDARG;
            }

            if (pguidCmdGroup == VSConstants.GUID_VsUIHierarchyWindowCmds &&
                (nCmdID == (uint)VSConstants.VsUIHierarchyWindowCmdIds.UIHWCMDID_DoubleClick || nCmdID == (uint)VSConstants.VsUIHierarchyWindowCmdIds.UIHWCMDID_EnterKey))
            {
                node.DoDefaultAction();
                return VSConstants.S_OK;
            }

            return node.ExecCommandOnNode(pguidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut);
        }

        #endregion

        #region IVsProject

        int IVsProject.IsDocumentInProject(string pszMkDocument, out int pfFound, VSDOCUMENTPRIORITY[] pdwPriority, out uint pitemid)
        {
            var node = CommonUtils.IsSamePath(pszMkDocument, this.FileName) ? this : this.FindPhysicalNodeByFullPath(pszMkDocument);
            pfFound = node != null ? 1 : 0;
            pitemid = node != null ? node.ID : VSConstants.VSITEMID_NIL;
            if (pdwPriority != null && pdwPriority.Length > 0)
            {
                pdwPriority[0] = node != null ? VSDOCUMENTPRIORITY.DP_Standard : VSDOCUMENTPRIORITY.DP_Unsupported;
            }

            return VSConstants.S_OK;
        }

        int IVsProject.GetMkDocument(uint itemid, out string pbstrMkDocument)
        {
            var node = this.NodeFromItemId(itemid);
            pbstrMkDocument = node != null ? node.GetMkDocument() : null;
            return node != null ? VSConstants.S_OK : VSConstants.E_INVALIDARG;
        }

        int IVsProject.OpenItem(uint itemid, ref Guid rguidLogicalView, IntPtr punkDocDataExisting, out IVsWindowFrame ppWindowFrame)
        {
            ppWindowFrame = null;
            var node = this.NodeFromItemId(itemid);
            var openDocument = this.GetService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;
            if (node == null || openDocument == null)
            {
                return VSConstants.E_FAIL;
            }

            return openDocument.OpenStandardEditor((uint)__VSOSEFLAGS.OSE_ChooseBestStdEditor, node.GetMkDocument(), ref rguidLogicalView, node.Caption, this, itemid, punkDocDataExisting, (Microsoft.VisualStudio.OLE.Interop.IServiceProvider)this.GetService(typeof(Microsoft.VisualStudio.OLE.Interop.IServiceProvider)), out ppWindowFrame);
        }

        int IVsProject.GetItemContext(uint itemid, out Microsoft.VisualStudio.OLE.Interop.IServiceProvider ppSP)
        {
            // Every item gets a null service provider in this stub, where the library hands back
            // the OLE service provider of the node itself.
            ppSP = null;
            return VSConstants.S_OK;
        }

        int IVsProject.GenerateUniqueItemName(uint itemidLoc, string pszExt, string pszSuggestedRoot, out string pbstrItemName)
        {
            var node = this.NodeFromItemId(itemidLoc) ?? this;
            var folder = node == this ? this.ProjectHome : Path.GetDirectoryName(node.Url);
            var root = string.IsNullOrEmpty(pszSuggestedRoot) ? "Item" : pszSuggestedRoot;
            pbstrItemName = root + pszExt;
            for (var i = 1; File.Exists(Path.Combine(folder, pbstrItemName)) || Directory.Exists(Path.Combine(folder, pbstrItemName)); i++)
            {
                pbstrItemName = root + i + pszExt;
            }

            return VSConstants.S_OK;
        }

        /// <summary>
        /// What the Add Item dialog calls: runs an item template (RUNWIZARD), copies a file under the item's name
        /// (CLONEFILE) or adds an existing file, copied into the folder when it lies elsewhere (OPENFILE).
        /// </summary>
        int IVsProject.AddItem(uint itemidLoc, VSADDITEMOPERATION dwAddItemOperation, string pszItemName, uint cFilesToOpen, string[] rgpszFilesToOpen, IntPtr hwndDlgOwner, VSADDRESULT[] pResult)
        {
            var node = this.NodeFromItemId(itemidLoc);
            if (node == null)
            {
                return VSConstants.E_INVALIDARG;
            }

            var folder = node == this ? this.ProjectHome : Path.GetDirectoryName(node.Url);
            switch (dwAddItemOperation)
            {
                case VSADDITEMOPERATION.VSADDITEMOP_RUNWIZARD:
                    this.AddFromTemplate(rgpszFilesToOpen[0], folder, pszItemName);
                    break;
                case VSADDITEMOPERATION.VSADDITEMOP_CLONEFILE:
                    var copy = Path.Combine(folder, pszItemName);
                    File.Copy(rgpszFilesToOpen[0], copy, true);
                    this.AddItem(copy);
                    break;
                default:
                    foreach (var file in rgpszFilesToOpen.Take((int)cFilesToOpen))
                    {
                        var target = Path.Combine(folder, Path.GetFileName(file));
                        if (!CommonUtils.IsSamePath(file, target))
                        {
                            File.Copy(file, target, true);
                        }

                        this.AddItem(target);
                    }

                    break;
            }

            if (pResult != null && pResult.Length > 0)
            {
                pResult[0] = VSADDRESULT.ADDRESULT_Success;
            }

            return VSConstants.S_OK;
        }

        #endregion

        #region IVsAggregatableProject

        int IVsAggregatableProject.SetInnerProject(object punkInner)
        {
            return VSConstants.E_NOTIMPL;
        }

        int IVsAggregatableProject.InitializeForOuter(string pszFilename, string pszLocation, string pszName, uint grfCreateFlags, ref Guid iidProject, out IntPtr ppvProject, out int pfCanceled)
        {
            this.Load(pszFilename, pszLocation, pszName, grfCreateFlags, ref iidProject, out pfCanceled);
            ppvProject = pfCanceled != 1 ? Marshal.GetIUnknownForObject(this) : IntPtr.Zero;
            return VSConstants.S_OK;
        }

        int IVsAggregatableProject.OnAggregationComplete()
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// The project's ProjectTypeGuids, outermost first.
        /// </summary>
        int IVsAggregatableProject.GetAggregateProjectTypeGuids(out string pbstrProjTypeGuids)
        {
            // An empty or missing ProjectTypeGuids property is passed on as it is here, so
            // ProjectTypeGuid then gives Guid.Empty. In that case the library's ProjectNode falls
            // back to a GUID of the project's own.
            pbstrProjTypeGuids = this.GetProjectProperty("ProjectTypeGuids");
            return VSConstants.S_OK;
        }

        int IVsAggregatableProject.SetAggregateProjectTypeGuids(string lpstrProjTypeGuids)
        {
            this.SetProjectProperty("ProjectTypeGuids", lpstrProjTypeGuids);
            return VSConstants.S_OK;
        }

        #endregion
    }
}
